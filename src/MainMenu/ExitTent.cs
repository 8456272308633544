/*
 * A tap target inside a tent that calls ExitTent on its parent's TentInterior, with click priority
 * zero.
 */
using UnityEngine;

namespace MainMenu
{
    public class ExitTent : MonoBehaviour, IClickable
    {
        public int ClickPriority => 0;
        public Vector2 Position => transform.position;

        void IClickable.OnClick(ClickState clickState)
        {
            transform.parent.GetComponent<TentInterior>().ExitTent();
        }
    }
}
