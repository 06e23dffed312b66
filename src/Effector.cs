/*
 * Each time Activate is called, spawns a copy of the assigned object at the spawn point with the
 * spawn point's rotation. During Awake the spawn point falls back to this object's transform if
 * none is assigned. The offset is added in world space and does not turn with the spawn point.
 */
using UnityEngine;

public class Effector : MonoBehaviour
{
    [SerializeField]
    private Object _effector;

    [SerializeField]
    private Transform _spawnPoint;

    [SerializeField]
    private Vector3 _spawnPointOffset = Vector3.zero;

    public Vector3 SpawnPointOffset
    {
        get
        {
            return _spawnPointOffset;
        }

        set
        {
            _spawnPointOffset = value;
        }
    }

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Overrides should call the base method so the spawn point fallback still runs.
    /// </summary>
    protected virtual void Initialize()
    {
        if (_spawnPoint == null)
        {
            _spawnPoint = transform;
        }
    }

    private void Start()
    {
    }

    public virtual void Activate()
    {
        Instantiate(_effector, _spawnPoint.position + _spawnPointOffset, _spawnPoint.rotation);
    }
}
