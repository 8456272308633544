/*
 * Asset holding an ordered list of Speech entries plus a skip flag that defaults to true and is
 * exposed read-only through Skipable.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "NewDialog", menuName = "Managers/Dialog")]
public class Dialog : ScriptableObject
{
    [ReorderableList]
    public Speech[] speeches;

    public Dialog(params Speech[] speech)
    {
        speeches = speech;
    }

    public bool Skipable => skipable;

    [SerializeField] private bool skipable = true;
}
