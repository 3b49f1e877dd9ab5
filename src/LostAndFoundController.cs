/*
 * Plays a Dialog one speech at a time through two UICharacter boxes, using lost for character 0
 * and found otherwise, and runs the executors whose index matches each speech. Only one dialog
 * plays at a time, and PlayDialog calls made while one is playing are dropped. Skip passes on to
 * both characters and removes the pause between speeches until the dialog ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LostAndFoundController : MonoBehaviour
{
    public UICharacter lost;
    public UICharacter found;

    private bool dialogPlaying;
    private bool skip;

    public void Skip()
    {
        if (IsDialogPlaying())
        {
            skip = true;
            lost.Skip();
            found.Skip();
        }
    }

    public void PlayDialog(Dialog dialog, params Interactable.Executor[] executors)
    {
        if (!dialogPlaying)
        {
            dialogPlaying = true;
            StartCoroutine(DialogCoroutine(dialog, executors));
        }
    }
    
    private IEnumerator DialogCoroutine(Dialog dialog, Interactable.Executor[] executors)
    {
        for (int i = 0; i < dialog.speeches.Count; i++)
        {
            Dialog.Speech speech = dialog.speeches[i];

            if (speech.character == 0) //LOST
            {
                found.CloseDialog();
                // Waits for the character's ShowDialog coroutine to finish before moving on.
                yield return lost.ShowDialog(speech);
            }
            else //FOUND
            {
                lost.CloseDialog();
                yield return found.ShowDialog(speech);
            }

            //get what executors we have on this iteration
            foreach (Interactable.Executor ex in executors)
            {
                if (ex.speechIndex == i)
                {
                    ex.Execute();
                }
            }
            
            // Half-second pause between speeches, or none once skipped.
            yield return new WaitForSeconds(skip?0f:0.5f);
        }
        
        found.CloseDialog();
        lost.CloseDialog();
        dialogPlaying = false;
        
        // Skip state is cleared only here, so a skip lasts for the rest of the current dialog.
        lost.ResetSkip();
        found.ResetSkip();
        skip = false;
    }

    public bool IsDialogPlaying()
    {
        return dialogPlaying;
    }
    
}
