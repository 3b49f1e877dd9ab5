/*
 * Drives the inventory panel and the input prompts on every frame. It swaps the prompt sprites
 * between gamepad and keyboard sets, fills slot icons from GameState's inventory through ItemPool,
 * and shows the selected item's detail sprite. It eases the background alpha, the cursor's alpha,
 * scale and position, and the detail alpha toward open or closed targets. PlayerController toggles
 * the panel with OpenCloseInventory and routes interact to OnInteract while the panel is open, and
 * navigation moves the selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;

public class InventoryManager : MonoBehaviour
{
    public ItemPool itemPool;
    public Sprite blank;
    public Image[] slots;
    public Image interactImage, inventoryImage;
    public Image navigateLeftImage, navigateRightImage;
    public Sprite ccInteract, kbInteract, ccInventory, kbInventory;
    public Sprite ccNavLeft, ccNavRight, kbNavLeft, kbNavRight;

    private bool inventoryOpen;
    public Image slotSelectionCursor;
    public Image inventoryBackground;
    public Image detailItem;
    public LostAndFoundController lafController;

    private int selectedItem;

    private void Update()
    {

        // Any connected gamepad switches every prompt to the controller sprites, even while the
        // keyboard is being used.
        if (Gamepad.current != null)
        {
            interactImage.sprite = ccInteract;
            inventoryImage.sprite = ccInventory;
            navigateLeftImage.sprite = ccNavLeft;
            navigateRightImage.sprite = ccNavRight;
        }
        else
        {
            interactImage.sprite = kbInteract;
            inventoryImage.sprite = kbInventory;
            navigateLeftImage.sprite = kbNavLeft;
            navigateRightImage.sprite = kbNavRight;
        }

        // All slots are blanked first, so a slot whose item was removed loses its old icon.
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].sprite = blank;
        }

        // Items beyond the number of slots are not shown.
        for (int i = 0; i < Mathf.Min(GameState.GetInventory().Count, slots.Length); i++)
        {
            string key = GameState.GetInventory()[i];
            // Every inventory key must exist in itemPool, because FindItem's result is used
            // directly.
            slots[i].sprite = itemPool.FindItem(key).iconSprite;
        }

        // The selection can point past the last item, for example slot 4 with two items, and then
        // the detail sprite is blank.
        if (selectedItem < GameState.GetInventory().Count)
        {
            string selectedKey = GameState.GetInventory()[selectedItem];
            detailItem.sprite = itemPool.FindItem(selectedKey).detailedSprite;
        }
        else
        {
            detailItem.sprite = blank;
        }

        if (!inventoryOpen)
        {
            Color previousColor = inventoryBackground.color;
            // Closes a fifth of the gap per frame at 60 fps; for example, alpha 1 drops to about
            // 0.8 after one frame.
            previousColor.a += (0.0f - previousColor.a) / 5f * Time.deltaTime * 60f;
            inventoryBackground.color = previousColor;

            previousColor = slotSelectionCursor.color;
            previousColor.a += (0.0f - previousColor.a) / 5f * Time.deltaTime * 60f;
            slotSelectionCursor.color = previousColor;

            // The detail item copies the cursor's colour, so the two fade together.
            detailItem.color = previousColor;

            Vector3 previousScale = slotSelectionCursor.transform.localScale;
            // While closed, the cursor grows toward 1.5x as it fades, then shrinks back to 1x when
            // the panel opens.
            previousScale += (Vector3.one*1.5f - previousScale) / 5f * Time.deltaTime * 60f;
            slotSelectionCursor.transform.localScale = previousScale;
        }
        else
        {
            Vector3 previousPosition = slotSelectionCursor.transform.position;
            // The position is eased only while the panel is open; slots must hold at least five
            // entries, because the selection wraps over five positions.
            previousPosition += (slots[selectedItem].transform.position-previousPosition) / 5f * Time.deltaTime * 60f;
            slotSelectionCursor.transform.position = previousPosition;

            Color previousColor = inventoryBackground.color;
            // The background settles at 0.9 alpha rather than fully opaque.
            previousColor.a += (0.9f - previousColor.a) / 5f * Time.deltaTime * 60f;
            inventoryBackground.color = previousColor;

            previousColor = slotSelectionCursor.color;
            previousColor.a += (1.0f - previousColor.a) / 5f * Time.deltaTime * 60f;
            slotSelectionCursor.color = previousColor;
            detailItem.color = previousColor;

            Vector3 previousScale = slotSelectionCursor.transform.localScale;
            previousScale += (Vector3.one - previousScale) / 5f * Time.deltaTime * 60f;
            slotSelectionCursor.transform.localScale = previousScale;
        }
        
    }

    public bool IsInventoryOpen()
    {
        return inventoryOpen;
    }

    public void OpenCloseInventory()
    {
        inventoryOpen = !inventoryOpen;
    }
    public void OnInventoryNavigate(InputAction.CallbackContext action)
    {
        if (inventoryOpen && action.started)
        {
            
            float horizontal = action.ReadValue<Vector2>().x;
            
            if (horizontal > 0) //move right
            {
                selectedItem++;
                // Wraps over a fixed count of five regardless of slots.Length; for example, moving
                // right from 4 gives 0.
                selectedItem %= 5;
            }
            else if(horizontal < 0) //move left
            {
                selectedItem--;
                // Adding 5 turns -1 into 4.
                while (selectedItem < 0)
                {
                    selectedItem += 5;
                }
            }
            
        }
    }

    /// <summary>
    /// Plays the selected item's description dialog along with that item's executors, only while the
    /// panel is open. An empty selected slot does nothing.
    /// </summary>
    public void OnInteract(InputAction.CallbackContext action)
    {
        if (inventoryOpen && action.started && selectedItem<GameState.GetInventory().Count)
        {
            string key = GameState.GetInventory()[selectedItem];
            lafController.PlayDialog(itemPool.FindItem(key).descriptionDialog, itemPool.FindItem(key).executors);
        }
    }
}
