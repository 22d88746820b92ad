/*
 * Moves a 2D body by its own velocity field instead of the Rigidbody2D's velocity. Each physics
 * step adds gravity, clamps to per-axis bounds, applies damping, then calls
 * Rigidbody2D.MovePosition. Jump, AddForce and ImpulseForce change that velocity between steps,
 * and collision contacts push it along each contact normal. While IsKinematic is set, velocity
 * keeps updating but the body is not moved.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class CharacterBody : MonoBehaviour
{
    private static float PhysTimeScale = 1;


    private const float EPSILON = 0.00001f;

    public float Mass;
    public float Gravity;

    public Vector2 minVelocity;
    public Vector2 maxVelocity;
    public Vector2 damping;

    private Rigidbody2D body;

    public Vector2 velocity;

    private float DeltaTime => Time.deltaTime;


    public bool IsKinematic
    {
        get
        {
            return body.isKinematic;
        }
        set
        {
            body.isKinematic = value;
        }
    }

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    private void OnValidate()
    {
        // Keeps Mass positive in the inspector, so the division by Mass in Jump has a nonzero
        // divisor.
        Mass = Mathf.Max(.0001f, Mass);
    }


    public void MovePosition(Vector2 position)
    {
        transform.position = position;
    }

    public void MovePositionRelative(Vector2 delta)
    {
        MovePosition(body.position + delta);
    }

    public void AddForce(Vector2 force)
    {
        // Velocity changes by force times Mass, not divided by it: Mass 2 and force (0,3) add
        // (0,6).
        velocity += force * Mass;
    }

    public void ImpulseForce(Vector2 impulse)
    {
        // Divides by the step time, so with a step of 0.02 an impulse of 1 on Mass 1 adds 50 to
        // velocity.
        velocity += impulse * Mass * (1/DeltaTime);
    }

    public void Jump(float jumpHeight)
    {
        velocity.y = 0;
        // AddForce scales both the jump and Gravity by Mass, so the launch speed sqrt(2*g*Mass*h)
        // peaks at jumpHeight; resetting y first keeps falling speed from eating the jump.
        AddForce(Vector2.up * Mathf.Sqrt(2*Gravity*jumpHeight/Mass));
    }

    void ClampForces()
    {
        velocity = new Vector2(
            Mathf.Clamp(
                velocity.x,
                minVelocity.x,
                maxVelocity.x
            ), Mathf.Clamp(
                velocity.y,
                minVelocity.y,
                maxVelocity.y
            )
        );
    }

    private void FixedUpdate()
    {
        AddForce(Vector3.down * Gravity * DeltaTime);

        ClampForces();

        // Damping removes a fraction of velocity per step after clamping, so a damped axis can end
        // below minVelocity; damping.x 0.1 turns 10 into 9.
        velocity.x -= velocity.x * Mathf.Clamp01(damping.x);
        velocity.y -= velocity.y * Mathf.Clamp01(damping.y);
        if (!body.isKinematic && velocity.sqrMagnitude > 0)
        {
            body.MovePosition(body.position + velocity * DeltaTime * PhysTimeScale);
        }
    }

    private void OnCollisionStay2D(Collision2D c)
    {
        for(int i=0;i<c.contacts.Length;i++)
        {
            // The contact impulse is split evenly over all contacts and divided by the
            // Rigidbody2D's own mass; results at or below EPSILON are ignored.
            float colAmount = c.contacts[i].normalImpulse / body.mass / c.contacts.Length;
            if(colAmount>EPSILON)
            {
                AddForce(colAmount * c.contacts[i].normal);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawRay(transform.position,velocity);
    }
}
