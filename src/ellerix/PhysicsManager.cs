/*
 * Classifies stage surfaces hit by 2D ray or circle casts. Start loads a PhysicsSettings asset
 * from Resources and turns its plane and slope angles into dot-product thresholds. The two
 * GetStageHitInfo methods cast over the distance from that asset and wrap the hit in a
 * HitStageInfo. On a hit they pass the surface normal and the movement direction to
 * GetStageShapeType. The thresholds and settings are set in Start, so the cast methods and the
 * classifier depend on Start having run first.
 */
using UnityEngine;

namespace ellerix
{
    public class PhysicsManager : SingletonMonoBehaviour<PhysicsManager>
    {
        /// <summary>
        /// 接地判定用のチェックタイプ
        /// </summary>
        public enum NormalType
        {
            Ground,
            Wall,
            Ceiling,

            /// <summary>
            /// _Max has the value 3, the number of entries before it.
            /// </summary>
            _Max,
        };

        public enum StageShapeType
        {
            None = -1,
            Plane,    // 平面タイプ
            UpSlope,  // 上り坂タイプ
            DownSlope,// 下り坂タイプ
            Wall,     // 壁タイプ
            Ceiling,  // 天井タイプ
        };

        // ステージの情報を格納するための構造体
        public class HitStageInfo
        {
            // Raycastの判定情報
            public RaycastHit2D Ray = new RaycastHit2D();

            // 壁の判定情報
            public StageShapeType Shape = StageShapeType.None;

            // Raycastが成功したかどうか
            public bool IsHit
            {
                // A default RaycastHit2D, which is what a cast that finds nothing returns, has no
                // transform, so this reads false on a miss.
                get { return Ray.transform != null; }
            }

            // 壁に沿った角度を取得
            public Vector2 SlopeVector
            {
                // The normal turned 90 degrees counterclockwise, which lies along the surface; a
                // flat floor normal (0,1) gives (-1,0).
                get { return new Vector2(-Ray.normal.y, Ray.normal.x); }
            }
        }



        /// <summary>
        /// 物理設定
        /// </summary>
        private PhysicsSettings physicsSettings;

        /// <summary>
        /// 平面閾値
        /// この値以下であれば平面とみなす
        /// </summary>
        private float PlaneThreshold;

        /// <summary>
        /// 坂道閾値
        /// この値以下であれば坂道とみなす
        /// </summary>
        private float SlopeThreshold;



        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // 物理設定読み込み
            physicsSettings = Resources.Load("ellerix/Settings/PhysicsSettings") as PhysicsSettings;

            // 角度から閾値割り出し
            PlaneThreshold = Mathf.Abs(Vector2.Dot(Vector2.right, Quaternion.AngleAxis(physicsSettings.PlaneAngle, Vector3.forward) * Vector2.up));
            // Rotating up by angle a gives (-sin a, cos a), so each threshold is |sin a|; for
            // example, a plane angle of 10 degrees gives about 0.17 and a slope angle of 50
            // degrees about 0.77.
            SlopeThreshold = Mathf.Abs(Vector2.Dot(Vector2.right, Quaternion.AngleAxis(physicsSettings.SlopeAngle, Vector3.forward) * Vector2.up));
        }

        /// <summary>
        /// 物理設定の取得
        /// </summary>
        public PhysicsSettings PhysicsSettings
        {
            get { return physicsSettings; }
        }

        
        /// <summary>
        /// ステージ情報更新
        /// </summary>
        /// <param name="origin">キャラクター座標</param>
        /// <param name="rayDirection">探索ベクトル？</param>
        /// <param name="layerMask">検出するマスク</param>
        public HitStageInfo GetStageHitInfo(Vector2 origin, Vector2 rayDirection, Vector2 moveDirection, int layerMask)
        {
            HitStageInfo result = new HitStageInfo();

            // Raycast判定
            result.Ray = Physics2D.Raycast(origin, rayDirection, physicsSettings.StageRayDistance, layerMask);

            // 当たらなかったら処理しない
            if (!result.IsHit) return result;

            // Reached only on a hit; on a miss the result keeps Shape None and the default Ray.
            result.Shape = GetStageShapeType(moveDirection, result.Ray.normal);

            return result;
        }

        public HitStageInfo GetStageHitInfo_CircleCast(Vector2 origin, Vector2 rayDirection, Vector2 moveDirection, int layerMask, float radias)
        {
            HitStageInfo result = new HitStageInfo();

            // Raycast判定
            result.Ray = Physics2D.CircleCast(origin, radias, rayDirection, physicsSettings.StageRayDistance, layerMask);

            // 当たらなかったら処理しない
            if (!result.IsHit) return result;

            // Same classification as the ray version, but the circle of the given radius is swept,
            // so hits can come from surfaces beside the ray line.
            result.Shape = GetStageShapeType(moveDirection, result.Ray.normal);

            return result;
        }

        /// <summary>
        /// ステージの形状を取得
        /// 上りと下りは移動方向に沿う
        /// </summary>
        /// <param name="normal">ステージの法線</param>
        public StageShapeType GetStageShapeType(Vector2 dir, Vector2 normal)
        {
            // 返却用バッファ
            StageShapeType resultType = StageShapeType.None;

            // A normal pointing down by more than the plane threshold is a ceiling whatever the
            // movement direction is.
            if (Vector2.Dot(Vector2.up, normal) < -PlaneThreshold)
            {
                resultType = StageShapeType.Ceiling; // 天井
            }
            else
            {
                // dir is not normalized here, so its length scales dot against the thresholds.
                // Example with thresholds 0.17 and 0.77 and dir (1,0): floor normal (0,1) gives 0
                // and Plane; slope normal (-0.5,0.87) gives -0.5 and UpSlope, since the surface
                // faces against the movement; wall normal (-1,0) gives -1 and Wall.
                float dot = Vector2.Dot(dir, normal);

                if ((-PlaneThreshold <= dot) && (dot <= PlaneThreshold))
                {
                    resultType = StageShapeType.Plane; // 平面
                }
                else if (-SlopeThreshold <= dot && dot < -PlaneThreshold)
                {
                    resultType = StageShapeType.UpSlope; // 上り坂
                }
                else if (PlaneThreshold < dot && dot <= SlopeThreshold)
                {
                    resultType = StageShapeType.DownSlope; // 下り坂
                }
                else
                {
                    resultType = StageShapeType.Wall; // 壁
                }
            }

            // 処理結果返却
            return resultType;
        }

        /// <summary>
        /// 指定の長さを測る
        /// </summary>
        /// <param name="startPoint">座標１</param>
        /// <param name="endPoint">座標２</param>
        /// <param name="length">基準長</param>
        /// <returns>基準長内であればTrue, 基準長以上であればFalse</returns>
        public static bool IsHitLength(Vector2 startPoint, Vector2 endPoint, float length)
        {
            // Squared lengths are compared so no square root is taken; the test is strict, so
            // (0,0) to (3,4) with length 5 gives 25 < 25, which is false.
            return ((startPoint - endPoint).sqrMagnitude < (length * length));
        }
    }
}
