/*
 * Drives the progression through worlds and stages. Awake instantiates every World prefab under
 * this object and loads a shared clear stage plus one title stage per world into the Misc child.
 * InitTitle lays the title stages out vertically. StartGame, through InitWorld, builds the current
 * world's stage list with the clear stage appended, places the stages end to end and moves both
 * cameras there. NextStage advances through that list and sets the phase to Scroll or StageClear,
 * and EndScroll returns the phase to Stage after a scroll. worldCounter and stageCounter are
 * shared by all of these and by the title selection methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ellerix
{
    public class WorldManager : SingletonMonoBehaviour<WorldManager>
    {
        public enum Phase
        {
            Wait,
            Title,
            Scroll,
            Stage,
            StageClear,
        }

        [SerializeField]
        private Phase phase;
        public Phase WorldPhase { get { return phase; } }

        [HeaderAttribute("Resourcesフォルダ内のプレハブ")]
        [SerializeField]
        public List<World> WorldPrefabs = new List<World>();

        List<World> worldList = new List<World>();
        public List<World> WorldList { get { return worldList; } }

        public int MaxWorld { get { return worldList.Count; } }
        /// <summary>
        /// Counts only the current world's own stages, without the appended clear stage.
        /// </summary>
        public int MaxStage { get { return worldList[worldCounter].StageList.Count; } }

        public Player.VisualType NowPlayerVisual { get { return worldList[worldCounter].PlayerVisual; } }
        public string NowWorldName { get { return worldList[worldCounter].WorldName; } }
        public BGM NowBGM { get { return worldList[worldCounter].WorldBGM; } }

        /// <summary>
        /// After InitStageList, holds the current world's stages followed by clearStage, so its
        /// last index is the clear stage.
        /// </summary>
        List<Stage> nowStageList = new List<Stage>();

        Stage clearStage;

        List<Stage> titleStageList = new List<Stage>();
        public List<Stage> TitleStageList { get { return titleStageList; } }

        Transform miscFolder;

        int worldCounter;
        public int WorldCounter { get { return worldCounter; } set { worldCounter = value; } }

        int stageCounter;
        public int StageCounter { get { return stageCounter; } set { stageCounter = value; } }

        /// <summary>
        /// stageCounter starts at 0, so the first stage shows I.
        /// </summary>
        public string StageRoman { get { return IntToRoman(stageCounter); } }

        Stage prevStage;
        Stage nowStage;
        public Stage NowStage { get { return nowStage; } set { nowStage = value; } }

        [HeaderAttribute("前のステージを消すDelay時間")]
        [SerializeField]
        float delayResetTime = 3f;

        void Awake()
        {
            CreateWorld();
            // Must be found before LoadStage runs, because loaded stages are parented to it.
            miscFolder = transform.FindChild("Misc");

            clearStage = LoadStage("StageClear");

            // One title stage per World prefab, so TitleStageList can be indexed by worldCounter.
            for (int i = 0; i < WorldPrefabs.Count; i++)
            {
                titleStageList.Add(LoadStage("StageTitle"));
            }
        }


        void CreateWorld()
        {
            worldList = new List<World>();

            foreach (World s in WorldPrefabs)
            {
                var obj = Instantiate(s.gameObject) as GameObject;

                obj.transform.SetParent(transform);

                worldList.Add(obj.GetComponent<World>());
            }
        }


        Stage LoadStage(string resourceName)
        {
            var stageObj = Instantiate(Resources.Load("ellerix/Prefabs/Stage/Misc/" + resourceName)) as GameObject;

            if (stageObj == null)
            {
                // Reached when the instantiated object is not a GameObject; callers then get null.
                Debug.LogError(gameObject.name + ": " + resourceName + " prefab not found.");
                return null;
            }

            stageObj.transform.SetParent(miscFolder);

            return stageObj.GetComponent<Stage>();
        }


        void Start()
        {
            InitTitle();
        }

        public void InitTitle()
        {
            foreach (World world in worldList)
            {
                Sound.StopByOrder(world.WorldBGM);
            }

            // Title stage i sits i stage heights above stage 0, which starts half a stage height
            // below the origin at x -352.
            Vector3 basePos = new Vector3(-352f, -(Constant.STAGE_PX.y / 2));
            for (int i = 0; i < titleStageList.Count; i++)
            {
                titleStageList[i].gameObject.SetActive(true);
                Vector3 pos = basePos;
                pos.y += i * Constant.STAGE_PX.y;
                titleStageList[i].transform.position = pos;
                titleStageList[i].Init(false);
            }


            Game.Instance.ScrollCam.ResetCameraToTitle(worldCounter);
            SingletonMonoBehaviour<BackgroundManager>.Instance.BGCamera.ResetBGCameraToStage(worldCounter, 0);

            // The stage index restarts at 0, so the next InitWorld begins at the first stage.
            stageCounter = 0;

            phase = Phase.Title;
        }

        public override void Reset()
        {
            ResetTitle();

            foreach (World w in worldList)
            {
                foreach (Stage s in w.StageList)
                {
                    s.Reset();
                }
            }
        }

        void ResetTitle()
        {
            for (int i = 0; i < titleStageList.Count; i++)
            {
                titleStageList[i].Reset();
            }
        }

        public void InitWorld(int world = 0)
        {
            // stageCounter is not reset here; it keeps whatever InitTitle or NextWorld left.
            worldCounter = world;

            foreach (World world2 in worldList)
            {
                Sound.StopByOrder(world2.WorldBGM);
            }

            Sound.Play(worldList[worldCounter].WorldBGM);

            InitStageList();
            // If the world has no stages, InitStageList returns early without rebuilding
            // nowStageList.
            SetNowStage(nowStageList[stageCounter]);
            Game.Instance.ScrollCam.ResetCameraToStage(worldCounter, stageCounter);
            SingletonMonoBehaviour<BackgroundManager>.Instance.BGCamera.ResetBGCameraToStage(worldCounter, stageCounter);

            phase = Phase.Stage;
        }

        void SetNowStage(Stage nextStage)
        {
            // prevStage is the stage that EndScroll resets after a scroll.
            prevStage = nowStage;

            nowStage = nextStage;
        }


        void InitStageList()
        {
            if (worldList[worldCounter].StageList.Count < 1)
            {
                Debug.LogError(name + ": World" + worldCounter + "にStageがありません");
                return;
            }

            nowStageList.Clear();

            for (int i = 0; i < worldList[worldCounter].StageList.Count; i++)
            {
                nowStageList.Add(worldList[worldCounter].StageList[i]);
            }

            clearStage.gameObject.SetActive(false);

            // Appended last so NextStage can detect the end by index; it is set inactive just
            // above.
            nowStageList.Add(clearStage);


            OffsetAllStage();
        }

        /// <summary>
        /// 全体のステージの位置を初期化
        /// </summary>
        void OffsetAllStage()
        {
            // The row for world n starts n stage heights up, one stage width to the right of the
            // title column at x -352.
            Vector3 basePos = new Vector3(-352f + Constant.STAGE_PX.x, -320f + worldCounter * Constant.STAGE_PX.y);

            nowStageList[0].transform.position = basePos;
            for (int i = 1; i < nowStageList.Count; i++)
            {
                // Each stage is first placed at basePos, so StartPos is read from that placement.
                // It is then moved right by i stage widths and vertically by the gap between its
                // StartPos.y and the previous stage's GoalPos.y. Each offset is measured from
                // basePos, not from the previous stage's final position.
                nowStageList[i].transform.position = basePos;

                Vector3 pos = nowStageList[i].transform.position;

                pos.x += i * Constant.STAGE_PX.x;

                //前のステージのゴール位置×今のスタート位置を求める
                pos.y -= nowStageList[i].StartPos.y - nowStageList[i - 1].GoalPos.y;

                nowStageList[i].transform.position = pos;
            }
        }

        public void NextStage()
        {
            stageCounter++;
            // The clear stage sits at index Count - 1. Example with three stages: the list has 4
            // entries, and leaving index 2 makes stageCounter 3, which reaches 3 and scrolls to
            // the clear stage with phase StageClear instead of Scroll.
            if (stageCounter >= nowStageList.Count - 1)
            {
                SetToStage(clearStage);
                phase = Phase.StageClear;
            }
            else
            {
                SetNowStage(nowStageList[stageCounter]);
                nowStageList[stageCounter].Init(true);
                Game.Instance.ScrollCam.StageScroll(nowStage.transform.position);
                SingletonMonoBehaviour<BackgroundManager>.Instance.BGCamera.BGScroll();
                phase = Phase.Scroll;
            }
        }

        void SetToStage(Stage stage)
        {
            // Same scroll as in NextStage, but the phase is left to the caller, so EndScroll does
            // nothing after a scroll to the clear stage.
            SetNowStage(stage);
            stage.Init(true);
            Game.Instance.ScrollCam.StageScroll(nowStage.transform.position);
            SingletonMonoBehaviour<BackgroundManager>.Instance.BGCamera.BGScroll();
        }

        public void NextWorld()
        {
            worldCounter++;
            // At the last world the counter is held there and stageCounter is left as it was; the
            // new world is not started here, since that is done by InitWorld.
            if (worldCounter >= MaxWorld)
            {
                worldCounter = MaxWorld - 1;
            }
            else
            {
                stageCounter = 0;
            }
        }
        public void EndScroll()
        {
            if (phase == Phase.Scroll)
            {
                // Passes delayResetTime to the previous stage's Reset, and only after a Scroll
                // phase.
                prevStage.Reset(delayResetTime);
                phase = Phase.Stage;//InGameへ
            }
        }


        public void StartGame()
        {
            ResetTitle();

            //ここで今のワールドに合わせる
            InitWorld(worldCounter);

            // InitWorld only positions the stage list, so the current stage is initialized here.
            nowStageList[stageCounter].Init(true);
        }

        public void WorldScrollUp()
        {
            // Subtracting 1 gives the highest worldCounter that may be selected.
            int unlockWorld = Game.Instance.MyGameData.UnlockWorld - 1;

            worldCounter++;
            // At the limit the counter is pulled back and no sound or scroll happens.
            if (worldCounter > unlockWorld)
            {
                worldCounter = unlockWorld;
                return;
            }

            ScrollWorld();
        }

        public void WorldScrollDown()
        {
            worldCounter--;
            if (worldCounter < 0)
            {
                worldCounter = 0;
                return;
            }

            ScrollWorld();
        }

        void ScrollWorld()
        {
            Sound.Play(SE.UI_SELECT);

            // Scrolls to the new world's title stage, which relies on there being one title stage
            // per world.
            Vector3 pos = TitleStageList[worldCounter].transform.position;
            Game.Instance.ScrollCam.StageScroll(pos);
            SingletonMonoBehaviour<BackgroundManager>.Instance.BGCamera.StageScroll(pos);
        }

        /// <summary> 段階 </summary>
        public string IntToRoman(int num)
        {
            string str = string.Empty;

            if (num >= 9)
            {
                str += "X";
                num -= 10;
            }

            switch (num)
            {
                case 0:
                    str += "I";
                    break;
                case 1:
                    str += "II";
                    break;
                case 2:
                    str += "III";
                    break;
                case 3:
                    str += "IV";
                    break;
                case 4:
                    str += "V";
                    break;
                case 5:
                    str += "VI";
                    break;
                case 6:
                    str += "VII";
                    break;
                case 7:
                    str += "VIII";
                    break;
                case 8:
                    str += "IX";
                    break;
                default:
                    str += string.Empty;
                    break;
            }

            return str;
        }
    }
}
