/*
 * Makes an animal wander while ia's layer-0 state is named "Idle", and plays a one-time death with
 * a blood effect when Kill is called. Two Perlin noise samples, offset per animal by rseed, pick
 * the heading and decide whether the animal walks on each frame. The rigidbody velocity is eased
 * toward the target instead of being set outright, so starts, stops and turns are smooth.
 */
using UnityEngine;

public class AnimalBehaviour : MonoBehaviour
{
    public float idleSpeed = 1f;
    public Animator ia;

    private Animator animator;
    private float timer;
    private SpriteRenderer sr;
    private Rigidbody body;
    private Vector3 direction;
    public ParticleSystem bloodParticles;

    /// <summary>
    /// A random offset in [0, 10) used as one Perlin coordinate, so animals that spawn together
    /// still get different noise paths.
    /// </summary>
    private float rseed;
    void Start()
    {
        direction = new Vector3(0f, 0f, 0f);
        animator = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
        body = GetComponent<Rigidbody>();
        
        rseed = Random.Range(0.0f, 10f);
    }

    void Update()
    {
        timer += Time.deltaTime;

        if (ia.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            float noise = Mathf.PerlinNoise(timer * 0.5f, rseed);
            // The animal walks only while this second noise sample is above 0.6; otherwise its
            // target velocity is zero.
            int prob = Mathf.PerlinNoise(rseed, timer) > 0.6f ? 1 : 0;
            // The noise is roughly 0 to 1, and scaling it by 720 lets the heading sweep up to two
            // full turns; for example, noise 0.25 gives 180°, which faces -Z.
            direction = Quaternion.Euler(0f, noise*720, 0f) * Vector3.forward;

            Vector3 previousBodyVelocity = body.velocity;
            
            // Closes a fifth of the gap to the target velocity per frame at 60 fps; multiplying by
            // deltaTime*60 keeps that rate when the frame rate changes.
            previousBodyVelocity += ((direction*idleSpeed*prob) - previousBodyVelocity)/5f * Time.deltaTime * 60f;

            body.velocity = previousBodyVelocity;
            
            animator.SetBool("Moving", prob == 1);
            
            if (previousBodyVelocity.x > 0)
            {
                sr.flipX = false;
            }

            if (previousBodyVelocity.x < 0)
            {
                sr.flipX = true;
            }
            
        }
    }

    public void Kill()
    {
        // ia's "Dead" bool makes a second Kill call do nothing, so the trigger and the blood
        // particles fire only once.
        if (!ia.GetBool("Dead"))
        {
            ia.SetBool("Dead", true);
            animator.SetTrigger("Dies");
            Instantiate(bloodParticles, transform.position + new Vector3(0f, 0.2f, 0f), Quaternion.identity);
        }
    }
}
