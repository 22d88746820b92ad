/*
 * Turns touch, swipe or tilt input into calls on the Player and on AbilityManager. Each frame,
 * Update takes the player from GameManager and runs the handler for settings.INPUT_MODE. On-screen
 * buttons and the d-pad drag reach the player through the public event methods. MovementAxis is
 * the shared state: drag, swipe and tilt write it, and its setter applies the dead zone and unit
 * clamp and moves the d-pad nub. The per-mode updates read its x as movement, and game events hide
 * or show the controls, with the ability button following AbilityManager.HasAbility.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORRITRO.MobileInput
{
    /// <summary>
    ///     Class to handle touch screen inputs. Hooks into the Player class.
    /// </summary>
    public class TouchInputs : MonoBehaviour
    {
        public enum Swipe
        {
            None,
            Up,
            Down,
            Left,
            Right,
            Shoot
        }

        /// <summary>
        /// Checked only by the d-pad drag handlers, which ignore input while it is true.
        /// </summary>
        public static bool UseTiltControls = false;
        public static bool UseSwipeControls;
        public static Vector3 TiltAxis;
        public Player myPlayer;
        /// <summary>
        /// Static and kept across frames, so a left or right swipe keeps steering until another
        /// swipe changes it.
        /// </summary>
        public static Swipe swipeDirection;
        public GameSaveData settings;
        public Button jumpButton;
        public Button fireButton;
        public Button abilityButton;
        public Button dpad;
        public float swipeSpeed;
        /// <summary>
        /// Multiplied with GameManager.INPUT_SENSITIVITY to scale d-pad drag.
        /// </summary>
        public float dragSensitivity = 1;
        public float dpadDeadZone = 0.1f;
        /// <summary>
        /// Nub offset in local units at full deflection; also the divisor that turns drag pixels
        /// into axis units.
        /// </summary>
        public float dpadRadius = 100;
        public Vector3 axisScale = Vector3.right;
        /// <summary>
        /// Releases whose travel is shorter than this count as a tap and fire.
        /// </summary>
        public float minSwipeLength = 5f;
        private Vector3 _movementAxis;
        private Vector2 firstPressPos;
        private Vector2 secondPressPos;
        private Vector2 currentSwipe;
        private Vector2 firstClickPos;
        private Vector2 secondClickPos;
        private ControlMode inputMode;
        private float animDelay = 1;

        public Vector3 MovementAxis
        {
            get { return _movementAxis; }
            set
            {
                // With the default dead zone of 0.1, (0.05, 0) becomes zero, while (3, 4) has
                // length 5 and is clamped to (0.6, 0.8), which puts the nub at (60, 80) with
                // radius 100.
                if (value.magnitude < dpadDeadZone) value = Vector3.zero;
                _movementAxis = Vector3.ClampMagnitude(value, 1);
                // Every write to the axis also moves the on-screen nub, so resetting the axis
                // recenters it.
                NubPosition = MovementAxis * dpadRadius;
            }
        }

        public Vector3 NubPosition
        {
            get { return dpad.transform.localPosition; }
            // Keeps the nub within dpadRadius of the d-pad center.
            private set { dpad.transform.localPosition = Vector3.ClampMagnitude(value, dpadRadius); }
        }

        private bool IsVisible;

        private void Start()
        {
            myPlayer = FindObjectOfType<Player>();
            CustomEvent.AddListener("OnGameOver", OnGameOver);
            CustomEvent.AddListener("OnAbilityUsed", OnAbilityUsed);
            // The tag event re-evaluates the ability button, which shows only if HasAbility is
            // already true when this handler runs.
            CustomEvent.AddListener("OnTagCollected", OnNewAbility);
            GameManager.onPauseChanged += OnPauseChanged;
            GameManager.onNewGame += OnNewGame;
            // Hidden until an ability is earned.
            abilityButton.gameObject.SetActive(false);
        }

        private void OnAbilityUsed()
        {
            StartCoroutine(HideAbilityButton());
        }

        private IEnumerator HideAbilityButton()
        {
            // One-second delay in scaled time before hiding.
            yield return new WaitForSeconds(1.0f);
            abilityButton.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            CustomEvent.RemoveListener("OnGameOver", OnGameOver);
            CustomEvent.RemoveListener("OnAbilityUsed", OnAbilityUsed);
            CustomEvent.RemoveListener("OnTagCollected", OnNewAbility);
            GameManager.onPauseChanged -= OnPauseChanged;
            GameManager.onNewGame -= OnNewGame;
            AbilityManager.onNewAbility -= OnNewAbility;
        }

        private void OnGameOver()
        {
            // Zeroing the axis stops movement and recenters the nub.
            MovementAxis = Vector2.zero;
            GameManager.inst.touchInputs = gameObject;
            SetVisible(false);
        }

        private void OnNewGame()
        {
            SetVisible(true);
        }

        private void OnPauseChanged()
        {
            SetVisible(!GameManager.IsPaused);
        }

        private void OnNewAbility()
        {
            abilityButton.gameObject.SetActive(AbilityManager.HasAbility);
        }


        // Update is called once per frame
        private void Update()
        {
            // Replaces the player found in Start with GameManager's current one each frame; when
            // there is none, no mode update runs.
            myPlayer = GameManager.player;
            if (myPlayer != null)
            {
                switch (settings.INPUT_MODE)
                {
                    case ControlMode.Touch:
                        TouchUpdate();
                        break;
                    case ControlMode.Swipe:
                        SwipeUpdate();
                        break;
                    case ControlMode.Tilt:
                        TiltUpdate();
                        break;
                }
                // Controls hide while the player is dead.
                if (myPlayer.IsDead) SetVisible(false);
            }
            // The recorded input mode follows settings only while the controls are visible.
            if (IsVisible)
                if (settings.INPUT_MODE != inputMode)
                {
                    ChangeInputMode(settings.INPUT_MODE);
                }
        }

        private void SetVisible(bool visibility)
        {
            Debug.Log("Controls visible: " + visibility);
            IsVisible = visibility;
            jumpButton.gameObject.SetActive(visibility);
            fireButton.gameObject.SetActive(visibility);
            // The ability button needs both visible controls and an earned ability.
            abilityButton.gameObject.SetActive(AbilityManager.HasAbility && IsVisible);
            dpad.transform.parent.gameObject.SetActive(visibility);
        }


        public void ChangeInputMode(ControlMode mode)
        {
            // animDelay is reset to 1 only when the mode actually changes.
            if (inputMode != mode)
            {
                animDelay = 1;
                inputMode = mode;
            }
        }

        private void SwipeUpdate()
        {
            // A press is a mouse-button down or the first touch beginning, so mouse and touch
            // share one code path.
            var press = Input.GetMouseButtonDown(0) || Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
            var release = Input.GetMouseButtonUp(0) || Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Ended;

            // Uses the first touch's position when any touch exists, otherwise the mouse position.
            var pos = Input.touches.Length > 0 ? Input.GetTouch(0).position : (Vector2) Input.mousePosition;
            if (press)
            {
                firstPressPos = pos;
            }
            else if (release)
            {
                secondPressPos = pos;
                currentSwipe = secondPressPos - firstPressPos;

                if (currentSwipe.magnitude < minSwipeLength)
                {
                    // A short release counts as a shot.
                    swipeDirection = Swipe.Shoot;
                }
                else
                {
                    currentSwipe.Normalize();
                    // After normalizing, a swipe is vertical when x lies strictly between -0.5 and
                    // 0.5: (30, 80) normalizes to about (0.35, 0.94) and counts as Up. A 45-degree
                    // swipe, about (0.71, 0.71), fits no branch and keeps the previous direction.
                    if (currentSwipe.y > 0
                        && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {
                        swipeDirection = Swipe.Up;
                    }
                    else if (currentSwipe.y < 0
                             && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {
                        swipeDirection = Swipe.Down;
                    }
                    else if (currentSwipe.x < 0
                             && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        swipeDirection = Swipe.Left;
                        Debug.Log("Left");
                    }
                    else if (currentSwipe.x > 0
                             && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        swipeDirection = Swipe.Right;
                        Debug.Log("right");
                    }
                }
                // Fire is released on every release before the new direction is acted on, so a tap
                // sends false and then true.
                myPlayer.FireInput(false);
                switch (swipeDirection)
                {
                    case Swipe.Shoot:
                        myPlayer.FireInput(true);
                        swipeDirection = Swipe.None;
                        break;
                    case Swipe.Left:
                        // Left and Right set the axis and leave swipeDirection in place, so the
                        // movement below continues each frame.
                        MovementAxis = new Vector2(-1, 0);
                        break;
                    case Swipe.Right:
                        MovementAxis = new Vector2(1, 0);
                        break;
                    case Swipe.Up:
                        myPlayer.JumpInput(true);
                        swipeDirection = Swipe.None;
                        break;
                    case Swipe.Down:
                        // A downward swipe spends the current ability.
                        AbilityManager.UsePowerup();
                        swipeDirection = Swipe.None;
                        break;
                    case Swipe.None:
                        myPlayer.FireInput(false);
                        myPlayer.JumpInput(false);
                        break;
                }
            }

            // Runs every frame, not just on release, so the last horizontal swipe keeps moving the
            // player.
            if (MovementAxis.x != 0)
            {
                myPlayer.MoveInput(MovementAxis.x);
            }
        }


        private void TouchUpdate()
        {
            // Horizontal d-pad deflection is passed through each frame as analog movement.
            if (MovementAxis.x != 0)
            {
                myPlayer.MoveInput(MovementAxis.x);
            }

            // Jump input is updated only while the player is not rising faster than 0.01.
            if (MovementAxis.y != 0 && myPlayer.Velocity.y < 0.01f)
            {
                // y is clamped to 0..1 and rounded: 0.6 becomes 1 and jumps, 0.3 becomes 0 and
                // releases jump, and any downward push becomes 0.
                MovementAxis = new Vector2(MovementAxis.x, Mathf.Round(Mathf.Clamp(MovementAxis.y, 0, 1)));
                myPlayer.JumpInput(Mathf.Round(MovementAxis.y) == 1);
            }
        }

        private void TiltUpdate()
        {
            // Device acceleration is placed as the nub, clamped to dpadRadius, and read back
            // divided by the radius, so the axis never exceeds length 1 before the dead zone
            // applies.
            TiltAxis = Input.acceleration;
            NubPosition = TiltAxis * dpadRadius;
            MovementAxis = dpad.transform.localPosition / dpadRadius;
            if (MovementAxis.x != 0)
            {
                // Tilt movement is doubled: an x of 0.3 sends 0.6.
                myPlayer.MoveInput(MovementAxis.x * 2);
            }
        }

        public void OnJumpButtonDown(BaseEventData data)
        {
            if (myPlayer != null)
            {
                myPlayer.JumpInput(true);
            }
        }

        public void OnJumpButtonUp(BaseEventData data)
        {
            if (myPlayer != null)
            {
                myPlayer.JumpInput(false);
            }
        }

        public void OnFireButtonDown(BaseEventData data)
        {
            if (myPlayer != null)
            {
                myPlayer.FireInput(true);
            }
        }

        public void OnFireButtonUp(BaseEventData data)
        {
            if (myPlayer != null)
            {
                myPlayer.FireInput(false);
            }
        }

        public void OnAbilityButtonDown(BaseEventData data)
        {
        }

        /// <summary>
        /// The ability fires when the button is released, not when it is pressed.
        /// </summary>
        public void OnAbilityButtonUp(BaseEventData data)
        {
            if (myPlayer != null)
            {
                AbilityManager.UsePowerup();
            }
        }

        public void OnDpadDrag(BaseEventData data)
        {
            if (UseTiltControls) return;
            // The pointer delta in pixels is added to the axis, scaled by axisScale over
            // dpadRadius and by the sensitivity.
            var d = data as PointerEventData;
            var sensitivity = dragSensitivity * GameManager.INPUT_SENSITIVITY;
            // With the default axisScale of right, radius 100 and sensitivity 1, a drag of (25,
            // 40) adds (0.25, 0) and drops the vertical part; 100 pixels to the right reaches full
            // deflection.
            MovementAxis += Vector3.Scale(d.delta, (axisScale / dpadRadius) * sensitivity);
        }

        public void OnDpadDragRelease(BaseEventData data)
        {
            if (UseTiltControls) return;
            // Letting go recenters the nub and stops movement.
            MovementAxis = Vector2.zero;
        }
    }
}
