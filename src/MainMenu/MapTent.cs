/*
 * Runs the map tent interior. After entry, OpenMap fades the screen, waits, turns the nearby
 * figure and opens the map camera, using the inherited exiting flag to block repeat opens. Each
 * time the interior is opened, the nearby sprite turns back after 0.8 s, and sometimes an officer
 * speech with a random head appears a second later if the player is still inside.
 */
using System.Collections;
using UnityEngine;

namespace MainMenu
{
    public class MapTent : TentInterior
    {
        [SerializeField] SpriteRenderer nearGeneral;

        [Space]
        [SerializeField] Sprite[] generalsHeads = new Sprite[0];

        [Space]
        [SerializeField] int openedCount = 0;

        void Start()
        {
            tent.SetInterior(this);
        }

        public void OpenMap()
        {
            // Ignored during a transition or before entry, so repeated clicks start only one
            // coroutine.
            if (exiting || !entered)
                return;

            StartCoroutine(Open());

        }

        IEnumerator Open()
        {
            // exiting stays true through both waits, which blocks OpenMap and the delayed speech
            // until the map is open; entered is then cleared.
            exiting = true;
            AudioManager.instance.PlayMenuClick();
            ChangeLevel.instance.FadeInOut(1, 1, 0);
            yield return new WaitForSeconds(1.15f);

            nearGeneral.flipX = true;
            CameraMoveMap.instance.OpenMap();
            yield return new WaitForSeconds(0.4f);

            exiting = false;
            entered = false;
        }

        protected override void OnExit()
        {
            StartCoroutine(FlipNearGeneral(true, 0.5f));
        }

        public override void Opened()
        {
            StartCoroutine(FlipNearGeneral(false, 0.8f));

            openedCount++;
            // A 1-in-10 roll on every open. The first open then always shows the speech, while
            // later opens need a second roll of 1 in openedCount+1. Example: the 4th open has 1/10
            // × 1/5 = 2%.
            if (Random.Range(0, 10) == 1)
            {
                if (openedCount == 1 || Random.Range(0, openedCount + 1) == 1)
                {
                    StartCoroutine(ShowMeassage());
                }
            }
        }

        IEnumerator FlipNearGeneral(bool flipX, float time)
        {
            // Non-positive delays fall back to 0.8 s.
            if (time <= 0)
                time = 0.8f;

            yield return new WaitForSeconds(time);
            nearGeneral.flipX = flipX;
        }

        IEnumerator ShowMeassage()
        {
            yield return CachedWaitTime.OneSecond;

            // Checked again after the wait, because the player may have left or opened the map in
            // the meantime.
            if (!exiting && entered)
            {
                // generalsHeads must not be empty; with length 0, Random.Range returns 0 and the
                // index throws.
                Speech speech = new Speech(LocalizationManager.OfficerName, LocalizationManager.MapTentMessage, false, generalsHeads[Random.Range(0, generalsHeads.Length)], Speech.HeadPosition.Left, false);
                DialogSystem.instance.ShowSpeech(speech, false);
            }
        }
    }
}
