/*
 * A two-state toggle button. Each click flips value and fires onValueChanged. Every frame the
 * highlight slides toward the left edge (false) or the middle (true) of the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class SwitchButton : MonoBehaviour {

    public RectTransform higlightRect;
    RectTransform rect;

    public bool value;

    public UnityEvent onValueChanged;

    // Use this for initialization
    void Start () {
        rect = GetComponent<RectTransform>();
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 goal = new Vector3(value ? rect.rect.width / 2f : 0, 0, 0);
        // Each frame moves the highlight 75% of the way toward the goal. Example: going from 0 to
        // 100 gives 75, then 93.75. The speed depends on frame rate.
        higlightRect.anchoredPosition = Vector3.Lerp(goal, higlightRect.anchoredPosition, 0.25f);
    }

    public void OnClick() {
        value = !value;
        onValueChanged?.Invoke();
    }
}
