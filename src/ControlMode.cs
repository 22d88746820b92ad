/// <summary>
/// Names three input control modes: Touch, Swipe and Tilt.
/// </summary>
[System.Serializable]
public enum ControlMode {
    Touch,
    Swipe,
    Tilt
}
