using UnityEngine;

namespace MainMenu
{
    /// <summary>
    /// Pointer on the campaign map that stays above the level it is set to.
    /// </summary>
    public class Arrow : MonoBehaviour
    {
        [SerializeField] private Vector3 offset = new Vector3(0f, 1f, 0f);

        private Transform target;

        public void SetTarget(Transform target)
        {
            this.target = target;
            transform.position = target.position + offset;
        }

        private void LateUpdate()
        {
            transform.position = target.position + offset;
        }
    }
}
