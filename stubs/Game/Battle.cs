// Stand-in for the battle's orb and pegs: written from what the plug-in patches, not the game's
// code. No physics engine: each keeps the state the plug-in changes, so it can be read.
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PachinkoBall : MonoBehaviour
{
    public enum FireballState
    {
        Aiming,
        FastPath,
    }

    private Rigidbody2D _rigid;
    public bool IsDummy;
    public FireballState CurrentState;
    public GameObject lastHitPeg;
    // The peg the orb hits on its next physics step.
    internal GameObject pegAhead;

    private void Awake()
    {
        _rigid = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        if (pegAhead == null)
            return;
        StartCoroutine(WaitAndTrackLastPegHit(pegAhead));
        pegAhead = null;
    }

    public IEnumerator WaitAndTrackLastPegHit(GameObject hitPeg)
    {
        yield return null;
        lastHitPeg = hitPeg;
    }
}

// Popped as the battle starts; its colliders come back after a while.
public class SlimeOnlyPeg : MonoBehaviour
{
    public bool poppedCollidersEnabled = true;

    private void Start()
    {
        poppedCollidersEnabled = false;
        StartCoroutine(WaitAndEnablePoppedColliders());
    }

    public IEnumerator WaitAndEnablePoppedColliders()
    {
        yield return new WaitForSeconds(0.5f);
        poppedCollidersEnabled = true;
    }
}

public class Bomb : MonoBehaviour
{
    public bool isSetUp;

    private IEnumerator Start()
    {
        yield return null;
        isSetUp = true;
    }
}

public class LongPeg : MonoBehaviour
{
    public float timer;

    private void OnEnable()
    {
        timer = 0f;
    }

    private void Update()
    {
        timer += Time.deltaTime;
    }
}

// The predicted path of the orb, moved one step on at each DoUpdate.
public class GhostOrbPachinko : MonoBehaviour
{
    // The battle's ghost orb is never a dummy here.
    private bool _isDummy = false;
    public int steps;

    private void OnEnable()
    {
        steps = 0;
    }

    private void Update()
    {
        if (!_isDummy)
            DoUpdate(Physics2D.defaultPhysicsScene);
    }

    public void DoUpdate(PhysicsScene2D physicsScene)
    {
        ++steps;
    }
}

namespace Battle.PegBehaviour
{
    public class FlickeringPeg : MonoBehaviour
    {
        private Sequence _fadeSeq;
        public int updates;

        public UpdateType? fadeUpdate => _fadeSeq?.updateType;

        private void OnEnable()
        {
            StartCoroutine(DelayStartSeq());
        }

        public IEnumerator DelayStartSeq()
        {
            yield return new WaitForSeconds(0.3f);
            StartFlickerSequence();
        }

        public void StartFlickerSequence()
        {
            _fadeSeq = new Sequence();
        }

        private void Update()
        {
            ++updates;
        }
    }
}
