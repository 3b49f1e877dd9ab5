/*
 * Lets the player start scripted dialog with this object while standing in its trigger. Entering
 * or leaving the trigger registers or unregisters it with the PlayerController. Interact picks the
 * first conditional dialog whose conditions all hold against GameState, falls back to the default,
 * and hands it to the LostAndFoundController. The executors passed along are the defaults followed
 * by the chosen dialog's own; they change GameState or fire a UnityEvent, each after the speech at
 * its index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Interactable : MonoBehaviour
{
    [System.Serializable]
    public class Condition
    {
        /// <summary>
        /// The E prefix marks the or-equal forms: EGreaterThan is &gt;= and ELessThan is &lt;=.
        /// </summary>
        public enum Operator { Equals, GreaterThan, EGreaterThan, LessThan, ELessThan, NotEqual}
        public string key;
        public Operator operation;
        public int value;

        /// <summary>
        /// Compares the stored value, or 0 if the key was never set, against value.
        /// </summary>
        public bool Evaluate()
        {
            switch (operation)
            {
                case Operator.Equals:
                    return GameState.GetValue(key, 0) == value;
                case Operator.GreaterThan:
                    return GameState.GetValue(key, 0) > value;
                case Operator.EGreaterThan:
                    return GameState.GetValue(key, 0) >= value;
                case Operator.LessThan:
                    return GameState.GetValue(key, 0) < value;
                case Operator.ELessThan:
                    return GameState.GetValue(key, 0) <= value;
                case Operator.NotEqual:
                    return GameState.GetValue(key, 0) != value;
            }

            return false;
        }
    }

    [System.Serializable]
    public class Executor
    {
        public enum Operation { Set, Add, Subtract, AddInventory, RemoveInventory, UnityEvent}
        public string key;
        public Operation operation;
        public int value;
        public UnityEvent uEvent;
        /// <summary>
        /// Index of the speech after which LostAndFoundController runs this executor; an index that
        /// matches no speech means it never runs.
        /// </summary>
        public int speechIndex;

        public void Execute()
        {
            switch (operation)
            {
                case Operation.Set:
                    GameState.SetValue(key, value);
                    break;
                case Operation.Add:
                    GameState.IncrementValue(key, value, 0);
                    break;
                case Operation.Subtract:
                    GameState.DecrementValue(key, value, 0);
                    break;
                case Operation.AddInventory:
                    GameState.AddInventoryItem(key);
                    break;
                case Operation.RemoveInventory:
                    GameState.RemoveInventoryItem(key);
                    break;
                case Operation.UnityEvent:
                    if(uEvent!=null)
                        uEvent.Invoke();
                    break;
            }
        }
    }
    
    [System.Serializable]
    public class ConditionalDialog
    {
        public Condition[] conditions;
        public Dialog dialog;
        public Executor[] executors;
    }

    public LostAndFoundController lafController;
    public ConditionalDialog defaultDialog;
    public Executor[] defaultExecutors;
    public ConditionalDialog[] conditionalDialogs;
    
    /// <summary>
    /// Virtual; MovingInteractable overrides the exit handler so that leaving the trigger also
    /// closes it.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
    {
        PlayerController pc = other.GetComponent<PlayerController>();
        if(pc)
            pc.RegisterInteractable(this);
    }

    public virtual void OnTriggerExit(Collider other)
    {
        PlayerController pc = other.GetComponent<PlayerController>();
        if(pc)
            pc.UnregisterInteractable(this);
    }

    public virtual void Interact()
    {
        ConditionalDialog toPlay = defaultDialog;
        
        // Does nothing while a dialog is playing, because PlayDialog would drop the request
        // anyway.
        if (lafController.IsDialogPlaying()) return;
        
        // The first match wins, so the order of conditionalDialogs sets priority, and an entry
        // with no conditions always passes and shadows every entry after it.
        for (int i = 0; i < conditionalDialogs.Length; i++)
        {
            bool pass = true;
            for (int j = 0; j < conditionalDialogs[i].conditions.Length; j++)
            {
                if (!conditionalDialogs[i].conditions[j].Evaluate())
                {
                    pass = false;
                    break;
                }
            }
            if (pass)
            {
                toPlay = conditionalDialogs[i];
                break;
            }
        }
        
        // Default executors come first, so at the same speech index they run before the dialog's
        // own executors.
        lafController.PlayDialog(toPlay.dialog, defaultExecutors.Concat(toPlay.executors).ToArray());
        
    }
    
    /// <summary>
    /// Removes itself from the player's list before being destroyed, so the player's cursor is not
    /// left pointing at a destroyed object.
    /// </summary>
    public void DestroyMe()
    {
        PlayerController pc = FindObjectOfType<PlayerController>();

        if (pc)
        {
            pc.UnregisterInteractable(this);
        }
        
        Destroy(gameObject);
    }
}
