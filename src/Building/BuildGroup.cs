using System.Collections.Generic;
using UnityEngine;

namespace Building
{
    /// <summary>
    /// A placed order made of ghost pieces in a diagonal row. While held it follows the finger:
    /// pale on the field, red in the sky (above y 3), where dropping it cancels the order with a
    /// refund. Engineers take the pieces one by one; each built piece replaces its ghost, and the
    /// group removes itself when none is left.
    /// </summary>
    public abstract class BuildGroup : MonoBehaviour, IBuildable
    {
        private static readonly Color fadeColor = CachedColors.semiTransperent;
        private static readonly Color redColor = Color.red;

        protected readonly List<GameObject> pieces = new List<GameObject>();
        private readonly List<SpriteRenderer> sprites = new List<SpriteRenderer>();

        protected BuildingManager build;
        protected int count;
        protected Vector3 startPos;
        private int indexInList;
        private bool isBuilding;
        private bool canMove = true;
        private bool inSky;

        /// <summary>
        /// Offset from one piece to the next, down the field.
        /// </summary>
        protected abstract Vector2 Step { get; }
        protected abstract int PieceMoneyPrice { get; }
        protected abstract int PieceWoodPrice { get; }
        protected abstract GameObject CreatePiece();
        protected abstract void CreateBuilt(Vector3 position, string engineerTag);

        public int CurrentMoneyPrice => pieces.Count * PieceMoneyPrice;
        public int CurrentWoodPrice => pieces.Count * PieceWoodPrice;
        public bool InTheSky => inSky;
        public Vector3 Position => pieces.Count != 0 ? pieces[0].transform.position : Vector3.zero;

        protected void SetProperties(int piecesCount, Vector3 pos, int index)
        {
            count = piecesCount;
            startPos = pos;
            indexInList = index;
        }

        private void Start()
        {
            build = BuildingManager.team1;
            for (int i = 0; i < count; i++)
            {
                GameObject piece = CreatePiece();
                pieces.Add(piece);
                sprites.Add(piece.GetComponentInChildren<SpriteRenderer>());
            }
            Replace(startPos);
        }

        public void Replace(Vector3 pos)
        {
            inSky = pos.y > 3;
            Vector2 step = Step;
            float halfLength = (pieces.Count - 1) * 0.5f;
            Vector2 first = new Vector2(pos.x - step.x * halfLength, pos.y - step.y * halfLength);

            // On the field the whole row is kept between y 2.8 and -7.2.
            if (!inSky)
            {
                float bottom = first.y + step.y * (pieces.Count - 1);
                if (first.y > 2.8f)
                {
                    first.y = 2.8f;
                }
                else if (bottom < -7.2f)
                {
                    first.y += -7.2f - bottom;
                }
            }

            for (int i = 0; i < pieces.Count; i++)
            {
                Vector2 position = first + step * i;
                pieces[i].transform.position = position;
                sprites[i].color = inSky ? redColor : fadeColor;
                sprites[i].sortingOrder = inSky ? -3000 : CachedMath.GetSortingOrderByPosition(position.y);
            }
        }

        public void Place(Vector3 pos)
        {
            if (pos.y > 3)
            {
                build.RemoveObject(indexInList);
                build.ReturnPrice(CurrentMoneyPrice, CurrentWoodPrice);
                Destroy(gameObject);
            }
        }

        public void FinishBuild(GameObject target, string engineerTag)
        {
            int index = pieces.IndexOf(target);
            CreateBuilt(target.transform.position, engineerTag);
            Destroy(target);
            pieces.RemoveAt(index);
            sprites.RemoveAt(index);

            if (pieces.Count == 0)
            {
                build.RemoveObject(indexInList);
                Destroy(gameObject);
            }
        }

        public GameObject GetTargetGameObject()
        {
            // Once an engineer takes a piece, the group can no longer be dragged.
            canMove = false;
            if (pieces.Count == 0)
            {
                return null;
            }
            isBuilding = true;
            return pieces[0];
        }

        public void SetNewIndex(int index)
        {
            indexInList = index;
        }

        public bool Building()
        {
            return isBuilding;
        }

        public bool Unfinished()
        {
            return pieces.Count != 0;
        }

        public void SetBuilding(bool value)
        {
            isBuilding = value;
        }

        public float GetBuildingTime()
        {
            return Random.Range(3.5f, 5f);
        }

        public bool CanMove()
        {
            return canMove;
        }
    }
}
