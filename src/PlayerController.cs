/*
 * Handles the player's movement, interaction and input prompt visuals. Interactables register
 * while the player is inside their trigger; a cursor picks one of them, and interact triggers it
 * or, with the inventory open, goes to the InventoryManager. Movement eases the rigidbody velocity
 * toward input times speed, except during the Attack animation state. SetInputBlocked gates
 * movement, interaction and inventory toggling. Start resets GameState, so each start of a player
 * clears all values and the inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    public float movementSpeed = 1f;
    
    private Vector3 movementAxis;
    private Rigidbody body;
    
    public SpriteRenderer sr;
    public Animator animator;
    public InventoryManager inventoryManager;
    public LostAndFoundController lafController;
    public SpriteRenderer interactCursor;
    public SphereCollider meleeCollider;
    public SpriteRenderer interactIcon;

    [Header("Controller Icons")]
    public Sprite ccInteract;
    public Sprite kbInteract;
    
    private List<Interactable> interactables;
    private bool inputBlocked;
    /// <summary>
    /// Set by SetInputBlocked; once input is unblocked, the next OnInteract callback of any phase
    /// is swallowed and this flag is cleared.
    /// </summary>
    private bool blockAux;
    /// <summary>
    /// Index into interactables; clamped in Update and wrapped in CursorAdjust.
    /// </summary>
    private int cursor;

    public void SetInputBlocked(bool blocked)
    {
        inputBlocked = blocked;
        blockAux = true;
    }
    
    void Start()
    {
        GameState.Reset();
        interactables = new List<Interactable>();
        // The Vector2 converts implicitly to a zero Vector3.
        movementAxis = new Vector2();
        body = GetComponent<Rigidbody>();
    }

    public void RegisterInteractable(Interactable interactable)
    {
        interactables.Add(interactable);
    }

    public void UnregisterInteractable(Interactable interactable)
    {
        interactables.Remove(interactable);
    }

    public void Skip()
    {
        if (lafController.IsDialogPlaying())
            lafController.Skip();
    }
    
    // Update is called once per frame
    void Update()
    {

        if (Gamepad.current != null)
        {
            interactIcon.sprite = ccInteract;
        }
        else
        {
            interactIcon.sprite = kbInteract;
        }

        //CURSOR CONTROL

        if (interactables.Count > 0 && !inventoryManager.IsInventoryOpen() && !inputBlocked)
        {
            // Clamps because the list may have shrunk since the cursor last moved; for example,
            // cursor 2 with one interactable left becomes 0.
            if (cursor < 0)
                cursor = 0;
            if (cursor > interactables.Count - 1)
                cursor = interactables.Count - 1;

            Color previousColor = interactCursor.color;
            previousColor.a += (1.0f - previousColor.a) / 5f * Time.deltaTime * 60f;
            interactCursor.color = previousColor;

            Vector3 previousScale = interactCursor.transform.localScale;
            // The cursor eases to 0.2 scale when shown and to 0.3 when hidden, so it appears to
            // shrink into place as it fades in.
            previousScale += ((Vector3.one * 2.0f / 10f) - previousScale) / 5f * Time.deltaTime * 60f;
            interactCursor.transform.localScale = previousScale;

            // The position snaps to the target with no easing.
            interactCursor.transform.position = interactables[cursor].transform.position;
        }
        else
        {
            Color previousColor = interactCursor.color;
            previousColor.a += (0.0f - previousColor.a) / 5f * Time.deltaTime * 60f;
            interactCursor.color = previousColor;

            Vector3 previousScale = interactCursor.transform.localScale;
            previousScale += ((Vector3.one * 3.0f / 10f) - previousScale) / 5f * Time.deltaTime * 60f;
            interactCursor.transform.localScale = previousScale;
        }

        //INTERACT KEYBOARD ICON
        Color previousIconColor = interactIcon.color;
        // Icon alpha target is 0 with nothing to interact with, 0.5 during dialog, and 1
        // otherwise.
        previousIconColor.a += ((interactables.Count>0?(lafController.IsDialogPlaying()?0.5f:1f):0f) - previousIconColor.a) / 5f * Time.deltaTime * 60f;
        interactIcon.color = previousIconColor;

        Vector3 previousLocalPosition = interactIcon.transform.localPosition;
        previousLocalPosition += (new Vector3(0f, (interactables.Count>0?0.5f:0.25f), 0f) - previousLocalPosition) / 5f * Time.deltaTime * 60f;
        interactIcon.transform.localPosition = previousLocalPosition;

        Vector3 previousLocalScale = interactIcon.transform.localScale;
        previousLocalScale += ((Vector3.one * 2.0f / 10f) - previousLocalScale) / 5f * Time.deltaTime * 60f;
        interactIcon.transform.localScale = previousLocalScale;

        //MOVEMENT

        Vector3 previousVelocity = body.velocity;

        // During the Attack state the velocity is left to physics, and previousVelocity still
        // holds the body's velocity for the facing and Moving checks below.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
        {
            previousVelocity += (movementAxis * movementSpeed - previousVelocity) / 5f * Time.deltaTime * 60f;

            body.velocity = previousVelocity;
        }

        // Below a speed of 0.1 the facing is kept, so standing still does not flip the sprite.
        if (previousVelocity.magnitude > 0.1f)
        {
            if (previousVelocity.x < 0)
            {
                // The sprite art faces right, so moving left shows it flipped.
                sr.flipX = true;
            }

            if (previousVelocity.x > 0)
            {
                sr.flipX = false;
            }
        }

        // Uses the same 0.1 threshold as the facing check.
        animator.SetBool("Moving", previousVelocity.magnitude > 0.1);
    }

    void OnDrawGizmosSelected()
    {
    }
    
    public void OnInteract(InputAction.CallbackContext action)
    {
        // Swallows the first interact callback after input is unblocked.
        if (!inputBlocked && blockAux)
        {
            blockAux = false;
            return;
        }

        if (!inputBlocked)
        {
            if (!inventoryManager.IsInventoryOpen())
            {
                if (action.started && interactables.Count>0)
                {
                    // The list can shrink in the frame of the press, before Update clamps the cursor.
                    interactables[Mathf.Min(cursor, interactables.Count - 1)].Interact();
                    // The icon jumps to 0.3 scale and Update eases it back to 0.2, giving a pulse
                    // on each press.
                    interactIcon.transform.localScale = Vector3.one * 3.0f / 10f;
                    animator.SetTrigger("Attack");
                }
            }
            else
            {
                // Passes on the whole callback; InventoryManager checks action.started itself.
                inventoryManager.OnInteract(action);
            }
        }
    }

    public void OnInventory(InputAction.CallbackContext action)
    {
        if (!inputBlocked && action.started)
        {
            inventoryManager.OpenCloseInventory();
        }
    }

    public void CursorAdjust(InputAction.CallbackContext action)
    {
        // Runs even while input is blocked or the inventory is open, but Update uses the cursor
        // only when neither applies.
        if (action.started && interactables.Count>0)
        {
            float horizontal = action.ReadValue<Vector2>().x;
            
            if (horizontal > 0) //move right
            {
                cursor++;
                // Wraps around: with three interactables, right from 2 gives 0 and left from 0
                // gives 2.
                if (cursor > interactables.Count - 1)
                {
                    cursor = 0;
                }
            }
            else if(horizontal < 0) //move left
            {
                cursor--;
                if (cursor < 0)
                {
                    cursor = interactables.Count - 1;
                }
            }
            
        }
    }
    
    public void OnMove(InputAction.CallbackContext action)
    {
        if (!inputBlocked)
        {
            if (!inventoryManager.IsInventoryOpen())
            {
                // Input y maps to world Z, so pushing up moves along +Z; while input is blocked
                // this handler changes nothing, so the last axis is kept.
                movementAxis.Set(action.ReadValue<Vector2>().x, 0.0f, action.ReadValue<Vector2>().y);
            }
            else
                movementAxis = Vector3.zero;
        }
    }
}
