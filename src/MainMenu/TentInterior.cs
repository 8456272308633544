using UnityEngine;

namespace MainMenu
{
    /// <summary>
    /// What a tent shows inside. entered is true while the interior is open; exiting blocks input
    /// while a sequence of the interior runs.
    /// </summary>
    public abstract class TentInterior : MonoBehaviour
    {
        [SerializeField] protected Tent tent;

        protected bool entered;
        protected bool exiting;

        public bool IsOpen => entered;

        public void Open()
        {
            entered = true;
            Opened();
        }

        public virtual void Opened()
        {
        }

        protected virtual void OnExit()
        {
        }

        /// <summary>
        /// Ignored while closed or while a sequence runs.
        /// </summary>
        public void ExitTent()
        {
            if (exiting || !entered)
                return;

            entered = false;
            OnExit();
            tent.Exit();
        }
    }
}
