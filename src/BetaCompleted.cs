/*
 * Widens a loading bar from 0 to 1280 over waitTime seconds, then loads the main menu.
 */
using UnityEngine;

public class BetaCompleted : MonoBehaviour
{
    [SerializeField] private float waitTime = 15f;

    [SerializeField] private RectTransform loadingBar;

    private Vector2 barSize = new Vector2(0, 22);

    private float t = 0;

    private bool loaded = false;

    private void Start()
    {
        loadingBar.sizeDelta = barSize;
    }

    private void Update()
    {
        // Lerp clamps t, so the width stays at 1280 after t passes 1.
        barSize.Set(Mathf.Lerp(0, 1280, t), 22);
        t += Time.deltaTime / waitTime;

        loadingBar.sizeDelta = barSize;

        if(t >= 1 && !loaded)
        {
            // The flag makes LoadMainMenu run only once, even though Update keeps running.
            loaded = true;
            ChangeLevel.instance.LoadMainMenu(ChangeLevel.MainMenuStartPoint.RandomInBase, 1);
        }
    }
}
