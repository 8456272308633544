/*
 * A pooled shot effect: it hides itself once on initialization, Shoot moves it to a point, shows
 * it and triggers its Shoot animation, and OnAnimationEnd hides it again.
 */
using UnityEngine;

public class ShootGiant : MonoBehaviour
{
    private Animator animator;
    private bool initialized;

    private void Start()
    {
        Initialize();
    }
    public void Initialize()
    {
        // Only the first call fetches the Animator and hides the object; later calls return at
        // once.
        if (initialized)
        {
            return;
        }

        initialized = true;
        animator = GetComponent<Animator>();
        gameObject.SetActive(false);
    }

    public void Shoot(Vector2 position)
    {
        transform.position = position;
        gameObject.SetActive(true);
        animator.SetTrigger("Shoot");
    }

    public void SetAnimatorSpeed(float speed)
    {
        animator.speed = speed;
    }

    public void OnAnimationEnd()
    {
        gameObject.SetActive(false);
    }
}
