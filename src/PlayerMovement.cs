/*
 * Drives a character from touch input: joystick drags build up a target direction and rotation
 * drags build up a target yaw, and Update smooths these each frame while DoMove turns them into
 * CharacterController motion. Speed either snaps to a walk value or eases toward a faster forward
 * run value, and passing the midpoint between the two toggles two looping trail particle systems.
 * When pushing is enabled, hits on non-kinematic rigidbodies get an impulse. A throttled,
 * percent-chance effect from a two-item pool also plays, along with a sound, damage and
 * achievement progress. Start subscribes the input handlers and fills that pool, so all of this
 * depends on it having run.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Controllers.Common;
using Assets.Scripts.Gameplay.Scavenge.Inputs;

public class PlayerMovement : MonoBehaviour
{
    private const string COLLISIONS_RECORD = "collisions";

    [SerializeField]
    private GameObject _gameCameraController;

    [SerializeField]
    private bool _pushEnabled = false;

    [SerializeField]
    private float _forwardMoveSpeed = 10.0f;

    [SerializeField]
    private float _backMoveSpeed = 5.0f;

    [SerializeField]
    private float _sideMoveSpeed = 4.0f;

    [SerializeField]
    private float _pushPower = 2.0f;

    [SerializeField]
    private float _acceleration = 5.0f;

    [SerializeField]
    private ParticleSystem _collisionEffect = null;

    /// <summary>
    /// This is a percent chance compared against the integer Random.Range(0, 100), which returns 0
    /// to 99, so 100 always plays and 0 never does.
    /// </summary>
    [SerializeField]
    private int _chanceToCollideWithEffect = 100;

    /// <summary>
    /// Minimum number of seconds between two collision effects.
    /// </summary>
    [SerializeField]
    private float _collisionEffectTimeout = 0.5f;

    /// <summary>
    /// Only x and y of the min and max offsets are used, and the effect's z offset is always 0.
    /// </summary>
    [SerializeField]
    private Vector3 _collisionEffectOffSetMin = new Vector3(-0.5f, 1.8f, 0.0f);

    [SerializeField]
    private Vector3 _collisionEffectOffSetMax = new Vector3(0.5f, 2.2f, 0.0f);

    [SerializeField]
    private ParticleSystem _currentRunTrail1 = null;
    [SerializeField]
    private ParticleSystem _currentRunTrail2 = null;
    [SerializeField]
    private float directionSmoothTime = 0.1f;
    [SerializeField]
    private float rotationSmoothTime = 0.2f;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private CharacterController characterController;

    /// <summary>
    /// The Time.time value at or after which the next collision effect may play.
    /// </summary>
    private float _nextCollisionEffectTime;
    private float _currentMoveSpeed;
    private float _currentStrafeSpeed;
    private bool _blocked;

    private float rotationVelocity;

    /// <summary>
    /// Scales raw joystick drag deltas; Start sets it to one eighth of the rotation sensitivity
    /// setting.
    /// </summary>
    private float joysticSensitivity;
    private float rotationSensitivity;

    private Vector2 directionVelocity = Vector2.zero;
    private Vector2 speedVelocity = Vector2.zero;

    private float cameraDistance;
    private float cameraRotation;
    private float fieldOfView;

    private Camera _cam;
    private GameFlow _gameFlow;

    /// <summary>
    /// Upper limit on TargetDirection's length. Update divides by it, so the smoothed direction
    /// never exceeds length 1.
    /// </summary>
    private float joysticClamp = 4;

    private GameFlow GameFlow
    {
        // Finds the controller on first use and caches it. The onDestroy handler clears the cache,
        // so the next access looks it up again.
        get
        {
            if (!_gameFlow)
            {
                _gameFlow = GlobalTools.GetController<GameFlow>();
                _gameFlow.onDestroy += () => { _gameFlow = null; };
            }

            return _gameFlow;
        }
    }

    [SerializeField]
    private bool _limitSpeed = true;

    private GameObject _currentRunTrail1GameObject;
    private GameObject _currentRunTrail2GameObject;

    /// <summary>
    /// Pool of two effect instances used in turn: each is dequeued to play and then enqueued again
    /// at the back.
    /// </summary>
    private Queue<ParticleSystem> _collisionEffectQueue = new Queue<ParticleSystem>(2);

    float TargetRotation { get; set; }
    float CurrentRotation { get; set; }
    Vector2 TargetDirection { get; set; }
    Vector2 CurrentDirection { get; set; }
    Vector2 Speed { get; set; }
    /// <summary>
    /// x is the strafe speed and y the forward/back speed. MainSpeed uses the back speed and
    /// RunSpeed uses the forward speed.
    /// </summary>
    Vector2 MainSpeed { get; set; }
    Vector2 RunSpeed { get; set; }

    // Use this for initialization
    void Start()
    {
        _cam = Camera.main;

        cameraDistance = Vector3.Distance(_cam.transform.position, transform.position);
        fieldOfView = _cam.fieldOfView;
        cameraRotation = _cam.transform.eulerAngles.x;

        _currentRunTrail1GameObject = _currentRunTrail1.gameObject;
        _currentRunTrail2GameObject = _currentRunTrail2.gameObject;

        // Two instances let a new hit play while the previous effect may still be running.
        _collisionEffectQueue.Enqueue(Instantiate(_collisionEffect));
        _collisionEffectQueue.Enqueue(Instantiate(_collisionEffect));

        InputController.OnJoysticDrag += Joystic_onDrag;
        InputController.OnJoysticEndDrag += Joystic_onEndDrag;

        InputController.OnRotationDrag += InputController_OnRotationDrag;

        Speed = Vector2.zero;

        MainSpeed = new Vector2(_sideMoveSpeed, _backMoveSpeed);
        RunSpeed = new Vector2(_sideMoveSpeed, _forwardMoveSpeed);

        TargetRotation = CurrentRotation = transform.eulerAngles.y;

        // For example, a setting of 8 gives 1, so a drag delta of (2,0) adds (2,0) to
        // TargetDirection.
        joysticSensitivity = Settings.Data.ControlModeRotationSensitivity / 8;

        rotationSensitivity = Settings.Data.ControlModeRotationSensitivity;
    }

    private void InputController_OnRotationDrag(Vector2 target)
    {
        // Only horizontal drag changes yaw, and the setting is read on every call. With
        // sensitivity 4, a drag x of 10 adds 20 to TargetRotation.
        TargetRotation += target.x * (Settings.Data.ControlModeRotationSensitivity / 2);
    }

    private void Joystic_onEndDrag(Vector2 target)
    {
        // Releasing the joystick resets the built-up direction, and CurrentDirection then eases
        // toward zero in Update.
        TargetDirection = Vector2.zero;
    }

    private void Joystic_onDrag(Vector2 target)
    {
        // Deltas add up across a drag, capped at length 4: with (3,0) already present, adding
        // (3,0) gives (6,0), which is clamped to (4,0).
        TargetDirection = Vector2.ClampMagnitude(TargetDirection + target * joysticSensitivity, joysticClamp);
    }

    void Update()
    {
        // While blocked or paused, the direction is zeroed at once so movement resumes from rest.
        // DoMove, and with it rotation and the downward move, is skipped.
        if (_blocked || GameFlow.Paused)
        {
            CurrentDirection = TargetDirection = Vector2.zero;
        }
        else
        {
            DoMove();
        }

        // Runs in both branches. Dividing by joysticClamp maps a full-length target of (4,0) to
        // (1,0). DoMove reads the value set here on the previous frame.
        CurrentDirection = Vector2.SmoothDamp(CurrentDirection, TargetDirection / joysticClamp, ref directionVelocity, directionSmoothTime, float.MaxValue, Time.deltaTime);
    }

    public void EnableGameCameraController(bool enable)
    {
        if (_gameCameraController != null)
            _gameCameraController.SetActive(enable);
    }

    public void EnableLimitedMove(bool enableSpeedLimit, bool enablePush)
    {
        _limitSpeed = enableSpeedLimit;
        _pushEnabled = enablePush;
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Without push mode, collisions have no effect here at all.
        if (!_pushEnabled)
            return;

        Rigidbody body = hit.collider.attachedRigidbody;

        // Kinematic bodies ignore forces, so they are skipped.
        if (body == null || body.isKinematic)
            return;

        body.AddForce(hit.moveDirection * _pushPower, ForceMode.Impulse);

        // Three conditions must all hold: a prefab is set, the timeout has passed, and the random
        // roll succeeds.
        if (_collisionEffect != null && _nextCollisionEffectTime <= Time.time && Random.Range(0, 100) < _chanceToCollideWithEffect)
        {
            _nextCollisionEffectTime = Time.time + _collisionEffectTimeout;

            var collisionFX = _collisionEffectQueue.Dequeue();

            var offset = new Vector3(Random.Range(_collisionEffectOffSetMin.x, _collisionEffectOffSetMax.x),
                Random.Range(_collisionEffectOffSetMin.y, _collisionEffectOffSetMax.y), 0);

            collisionFX.transform.position = gameObject.transform.position + offset;
            // Parenting to the main camera makes the effect follow the camera after it spawns.
            collisionFX.transform.parent = Camera.main.transform;
            collisionFX.Play(true);

            GlobalTools.PlaySound(SoundManager.Instance.LoadFromGroup("Scavenge_Collision"));

            _collisionEffectQueue.Enqueue(collisionFX);

            var destructable = body.GetComponent<DestructionEffector>();

            if (destructable != null)
                destructable.Hit(10);

            Settings.Data.PlayerProfile.ProgressAchievement("ACH_KAMIKAZE", "Collisions", 1, 1337, false, false);
        }
    }

    private void DoMove()
    {
        // A squared-length threshold of 0.1 means a smoothed direction shorter than about 0.32
        // counts as idle and stops movement.
        if (CurrentDirection.SqrMagnitude() > 0.1f)
        {
            // While grab or drop is flagged there is no horizontal move, but the downward move and
            // rotation below still run.
            if (!animator.GetBool("grabbing") && !animator.GetBool("dropping"))
            {
                // Running only applies when the speed limit is off and the character moves
                // forward, and then speed eases toward RunSpeed. Otherwise speed snaps to
                // MainSpeed, so limited forward motion also uses the back speed.
                if (!_limitSpeed && CurrentDirection.y > 0)
                {
                    Speed = Vector2.SmoothDamp(Speed, RunSpeed, ref speedVelocity, _acceleration, float.MaxValue, Time.deltaTime);
                }
                else
                {
                    Speed = MainSpeed;
                }

                // With the defaults, MainSpeed (4,5) has a squared length of 41 and RunSpeed
                // (4,10) has 116, so the threshold is 78.5. The trails therefore start once the
                // forward speed passes about 7.9.
                if (Speed.SqrMagnitude() > (MainSpeed.SqrMagnitude() + RunSpeed.SqrMagnitude()) / 2)
                {
                    if (!IsSmokeTrailActive())
                        ActivateSmokeTrail(true);
                }
                else
                    ActivateSmokeTrail(false);

                animator.SetBool("running", true);
                // Each axis of the smoothed direction is scaled by its own speed along the
                // character's local axes. SimpleMove takes this as a velocity per second.
                characterController.SimpleMove(CurrentDirection.y * Speed.y * transform.forward + CurrentDirection.x * Speed.x * transform.right);
            }
        }
        else
        {
            StopMovement(false, false);
            // Resetting here means a start from rest begins at walking speed, not at a leftover
            // run speed.
            Speed = MainSpeed;
        }

        // Runs on every frame that DoMove runs, including when idle or during grab and drop.
        characterController.SimpleMove(Vector3.down);

        // Yaw eases toward the built-up target, and only the y Euler angle is replaced.
        CurrentRotation = Mathf.SmoothDamp(CurrentRotation, TargetRotation, ref rotationVelocity, rotationSmoothTime);
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, CurrentRotation, transform.eulerAngles.z);
    }

    public void Block(bool block)
    {
        // While this is set, Update zeroes the direction; blocking also clears the running
        // animation and the trails at once.
        _blocked = block;

        if (block)
            StopMovement(false, false);
    }

    public void StopMovement(bool keepForward, bool keepStrafe)
    {
        // The running flag is cleared only when neither axis is kept, and the trails stop whenever
        // forward motion is not kept.
        if (!keepForward && !keepStrafe)
            animator.SetBool("running", false);

        if (!keepForward)
        {
            _currentMoveSpeed = 0;
            ActivateSmokeTrail(false);
        }

        if (!keepStrafe)
        {
            _currentStrafeSpeed = 0;
        }
    }

    private bool IsSmokeTrailActive()
    {
        // True if either trail's object is active with emission on. DoMove uses this to avoid
        // restarting trails that are already playing.
        return (_currentRunTrail1GameObject.activeSelf && _currentRunTrail1.enableEmission) ||
            (_currentRunTrail2GameObject.activeSelf && _currentRunTrail2.enableEmission);
    }

    private void ActivateSmokeTrail(bool activate)
    {
        if (activate)
        {
            _currentRunTrail1.loop = true;
            _currentRunTrail1.gameObject.SetActive(true);
            _currentRunTrail1.enableEmission = true;
            _currentRunTrail1.Play();

            _currentRunTrail2.loop = true;
            _currentRunTrail2.gameObject.SetActive(true);
            _currentRunTrail2.enableEmission = true;
            _currentRunTrail2.Play();
        }
        else
        {
            // Stopping turns off looping and emission but leaves both trail GameObjects active.
            _currentRunTrail1.loop = false;
            _currentRunTrail1.enableEmission = false;
            _currentRunTrail1.Stop();

            _currentRunTrail2.loop = false;
            _currentRunTrail2.enableEmission = false;
            _currentRunTrail2.Stop();
        }
    }
}
