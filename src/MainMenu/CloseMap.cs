/*
 * Map close button with a money UI beside it, kept in the view's top-right corner; tapping it asks
 * CameraMoveMap to close the map. Both stay hidden until the map is shown.
 */
using UnityEngine;

namespace MainMenu
{
    public class CloseMap : MonoBehaviour, IClickable
    {
        public static CloseMap instance;

        [SerializeField] private GameObject moneyUI;
        [SerializeField] private int clickPriority = 100;

        public int ClickPriority { get { return clickPriority; } }
        public Vector2 Position => transform.position;

        private void Awake()
        {
            instance = this;
            gameObject.SetActive(false);
            moneyUI.SetActive(false);
        }

        void IClickable.OnClick(ClickState clickState)
        {
            CameraMoveMap.instance.CloseMap();
        }

        public void UpdatePositionInCorner()
        {
            Camera cam = MoveCamera.MainCamera;
            gameObject.SetActive(true);
            moneyUI.SetActive(true);
            // Half-width is the size times the screen aspect. Example: size 5 at 16:9 gives width
            // 8.89, so the button sits at (7.69, 3.8), 1.2 units in from the corner.
            float width = cam.orthographicSize * ((float)Screen.width / Screen.height);
            float height = cam.orthographicSize - 1.2f;
            float posX = width - 1.2f;
            transform.localPosition = new Vector3(posX, height, 5);
        }

        public void MapClosed()
        {
            gameObject.SetActive(false);
            moneyUI.SetActive(false);
        }
    }
}
