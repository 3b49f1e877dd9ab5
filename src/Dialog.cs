/*
 * Serializable conversation data: an ordered list of speeches, each with its text, timing values
 * and a speaker index.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Dialog
{
    [System.Serializable]
    public struct Speech
    {
        [TextArea]
        public string speech;
        public float delay;
        public float lettersPerSecond;
        /// <summary>
        /// LostAndFoundController plays 0 on the lost character and any other value on the found
        /// character.
        /// </summary>
        public int character;
    }
    
    public List<Speech> speeches;

    public Dialog(List<Speech> speeches)
    {
        this.speeches = speeches;
    }
}
