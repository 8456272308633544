/*
 * Marks enemy traps when the perk initializes: it finds every Trap in the scene whose Team1Trap
 * differs from the perk's team and places a no-mines sign near it. Only traps that exist at that
 * moment are marked. Each TrapTarget owns one sign and, when its trap's OnTrapActivated fires,
 * destroys the sign and removes its own listener.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Perks
{
    public class ShowEnemyTraps : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            var traps = Object.FindObjectsOfType<Trap>();
            var icon = EnviormentManager.instance.GetNoMinesSignSprite();

            for(int i = 0; i < traps.Length; i++)
            {
                if(traps[i].Team1Trap != inTeam1)
                {
                    // The TrapTarget is not stored; the listener it adds to the trap keeps it
                    // reachable until the trap fires.
                    new TrapTarget(traps[i], icon);
                }
            }
        }


        private class TrapTarget
        {
            private GameObject gameObject;
            private Trap trap;

            public TrapTarget(Trap target, Sprite trapIcon)
            {
                trap = target;
                CreateTrapIcon(trapIcon);
                trap.OnTrapActivated.AddListener(TrapDestroyed);
            }

            public void TrapDestroyed()
            {
                trap.OnTrapActivated.RemoveListener(TrapDestroyed);
                GameObject.Destroy(gameObject);
            }

            private void CreateTrapIcon(Sprite icon)
            {
                gameObject = new GameObject("Trap Icon", typeof(SpriteRenderer));
                var render = gameObject.GetComponent<SpriteRenderer>();
                var transform = gameObject.GetComponent<Transform>();

                transform.SetParent(Pool.instance.transform);
                // Places the sign up to 0.3 units from the trap and gives it a random grey between
                // 0.7 and 1 and a random horizontal flip.
                transform.position = trap.transform.position + (Vector3)(Random.insideUnitCircle * 0.3f);
                render.sprite = icon;

                var col = Random.Range(0.7f, 1f); 

                render.color = new Color(col, col, col);
                // Lower signs draw on top: y = -2 gives order 2100, and y = 1 gives -900.
                render.sortingOrder = (int)(transform.position.y * -1000f + 100f);
                render.flipX = Random.Range(0, 2) == 1;
            }
        }
    }
}
