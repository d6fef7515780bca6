/*
 * Shows a sprite matching the marker's kind and type, both in the editor and in play. Start copies
 * the sprite list for the base type from the matching manager. Update then picks the entry whose
 * index equals the marker's type value. Each manager's InfoSpriteList must therefore be ordered
 * like its type enum.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
    [ExecuteInEditMode]
    public class InfoSprite : MonoBehaviour {

        [SerializeField]
        private BaseInfo.BaseInfoType baseType = BaseInfo.BaseInfoType.None;

        private List<Sprite> sprites = new List<Sprite>();

        public BaseInfo.BaseInfoType BaseType { set { baseType = value; } }

        void Start()
        {
            sprites = new List<Sprite>();

            // A None base type leaves the list empty, and Update then sets no sprite.
            switch (baseType)
            {
                case BaseInfo.BaseInfoType.Ground:
                    foreach (Sprite sp in GroundManager.Instance.InfoSpriteList)
                    {
                        sprites.Add(sp);
                    }
                    break;
                case BaseInfo.BaseInfoType.Gimmick:
                    foreach (Sprite sp in GimmickManager.Instance.InfoSpriteList)
                    {
                        sprites.Add(sp);
                    }
                    break;
                case BaseInfo.BaseInfoType.Enemy:
                    foreach (Sprite sp in EnemyManager.Instance.InfoSpriteList)
                    {
                        sprites.Add(sp);
                    }
                    break;
            }
        }

        void Update ()
        {
            // Looked up every frame; without a SpriteRenderer nothing is drawn.
            SpriteRenderer sr = this.GetComponent<SpriteRenderer>();

            if (sr == null)
            {
                return;
            }

            switch (baseType)
            {
                case BaseInfo.BaseInfoType.Ground:
                    // The type value is the index, so Slope (1) shows sprites[1]; the list needs
                    // an entry for every type value in use.
                    sr.sprite = sprites[(int)this.GetComponent<InfoGround>().Type];
                    break;
                case BaseInfo.BaseInfoType.Gimmick:
                    // Gimmick types run from 0 to 10, so up to eleven sprites can be read.
                    sr.sprite = sprites[(int)this.GetComponent<InfoGimmick>().Type];
                    break;
                case BaseInfo.BaseInfoType.Enemy:
                    // InfoEnemy's Type is cast to an index the same way.
                    sr.sprite = sprites[(int)this.GetComponent<InfoEnemy>().Type];
                    break;
            }
        }
    }
}
