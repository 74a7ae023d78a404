/*
 * Moves the player on the x-z plane from WASD or the arrow keys by setting the Rigidbody's
 * velocity. It flips the sprite to face left or right, drives the running animation and lets
 * Escape end the round; input is ignored while BetterGameManager's IsWinning is set.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 1f;
    private Rigidbody rb;
    [SerializeField] private Animator animator;
    public static Player instance { get; private set; }

    private Vector3 targetVel;

    private void Awake()
    {
        instance = this;
        rb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        targetVel = Vector3.zero;
        if (!BetterGameManager.Instance.IsWinning)
        {
            // The sign of the x scale sets the facing, and the magnitude is kept so that flipping
            // does not change the sprite's size.
            var scale = Mathf.Abs(animator.transform.localScale.x);
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            {
                targetVel.x = -1;
                animator.transform.localScale = new Vector3(-scale, scale, scale);
            }
            else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            {
                targetVel.x = 1;
                animator.transform.localScale = new Vector3(scale, scale, scale);
            }

            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            {
                targetVel.z = 1;
            }
            else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            {
                targetVel.z = -1;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BetterGameManager.LoseGame();
            }
        }

        // Outside the not-winning branch, so after a win or loss the player stops and stands.
        bool moving = targetVel.magnitude > 0;
        animator.SetBool("running", moving);
        // Normalising keeps diagonal speed equal to moveSpeed: (1, 0, 1) becomes about (0.71, 0,
        // 0.71).
        rb.velocity = targetVel.normalized * moveSpeed;
    }
}
