/*
 * Interactable that slides its target between closed and opened local positions. Interacting runs
 * the normal dialog and then opens it unless locked, and leaving the trigger closes it.
 */
using UnityEngine;

public class MovingInteractable : Interactable
{
    public GameObject toBeMoved;
    public Vector3 closed;
    public Vector3 opened;
    public bool locked;

    private bool open;

    private void Update()
    {
        Vector3 previousPosition = toBeMoved.transform.localPosition;
        
        // Closes a tenth of the gap per frame at 60 fps.
        previousPosition += ((open?opened:closed) - previousPosition) / 10f * Time.deltaTime * 60f;

        toBeMoved.transform.localPosition = previousPosition;
    }

    public override void Interact()
    {
        base.Interact();

        if (!locked)
        {
            // While locked the dialog still plays, but nothing opens.
            open = true;
        }
    }

    public void Unlock()
    {
        locked = false;
    }

    public override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        
        open = false;
    }
}
