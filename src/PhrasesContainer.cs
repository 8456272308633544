/*
 * Asset holding phrases that resolve through the Localization service when a key is set and fall
 * back to a built-in Russian phrase when the key is null or empty.
 */
using UnityEngine;
using NaughtyAttributes;
using System;

[CreateAssetMenu(fileName = "New Phrases Container", menuName = "Managers/PhrasesContainer")]
public class PhrasesContainer : ScriptableObject
{
    [ReorderableList]
    [SerializeField]
    Container[] phrases = new Container[0];

    public int Count
    {
        get { return phrases.Length; }
    }

    /// <summary>
    /// No bounds check here: index must run from 0 to Count - 1.
    /// </summary>
    public string GetPhrase(int index)
    {
        Container currentContainer = phrases[index];
        if(string.IsNullOrEmpty(currentContainer.key)) return currentContainer.defaultRuPhrase;
        return Localization.Instance.GetPhrase(currentContainer.key);
    }


    [Serializable]
    class Container
    {
        public string defaultRuPhrase;
        public string key;
    }
}
