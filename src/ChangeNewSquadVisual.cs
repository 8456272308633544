/*
 * Attaches empty Start and Update hooks with no behaviour to a GameObject.
 */
using UnityEngine;

public class ChangeNewSquadVisual : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
