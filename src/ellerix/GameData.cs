/*
 * Keeps the player's saved progress in PlayerPrefs and mirrors it in fields: opening and ending
 * shown flags, the furthest unlocked world and stage, per-stage score rankings and SE and BGM
 * volumes. Awake loads every value through InitAll and writes a default for any missing key. Start
 * then sorts each ranking ascending, so index 0 holds the smallest score. The save methods, flag
 * setters and unlock methods update a field and its key together. Ranking sizes and unlock limits
 * come from the WorldManager singleton and default scores from TimeManager.TimeMax, so both must
 * be reachable when Awake runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ellerix
{
/*
 * ゲームデータクラス
 * ・クリアステージ数の管理
 * ・OP/ED表示済みチェック
 * ・ランキング記録
 */
public class GameData : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys. CreateStageRank and SaveRank each build ranking keys from ID_RANK and must
    /// produce the same string for a slot.
    /// </summary>
    private const string ID_OP = "ellerix_op";
    private const string ID_ED = "ellerix_ed";
    private const string ID_RANK = "ellerix_ranking";
    private const string ID_SE = "ellerix_se";
    private const string ID_BGM = "ellerix_bgm";
    private const string ID_UNLOCK_STAGE = "ellerix_unlock_stage";
    private const string ID_UNLOCK_WORLD = "ellerix_unlock_world";

    /// <summary>
    /// Stored as 0 or 1 because PlayerPrefs has no bool type; OPFlag and EDFlag convert.
    /// </summary>
    private int opFlag;	// 一度でもOPを表示したか
    private int edFlag;	// 一度でもEDを表示したか

    /// <summary>
    /// Both counts are 1-based, so world 2, stage 3 means the third stage of the second world is
    /// the furthest unlocked. Awake overwrites the inspector values with the saved ones.
    /// </summary>
    [SerializeField]
    private int unlockWorldCount = 1;	// プレイ済みのワールド数
    [SerializeField]
    private int unlockStageCount = 1;	// プレイ済みのステージ数

    // ランキングデータ
    [SerializeField]
    private List<WorldRankData> worldRankList = new List<WorldRankData>();
    /// <summary>
    /// Scores for one stage. CreateStageRank builds it rankingMax entries long, and SaveRank
    /// briefly holds one extra.
    /// </summary>
    [System.Serializable]
    public class StageRankData
    {
        [SerializeField]
        private List<float> scores = new List<float>();

        public StageRankData()
        {

        }

        public List<float> Scores
        {
            get { return scores; }
        }
    }
    /// <summary>
    /// Wrapper that lets Unity serialize the nested world, stage and score lists, which it cannot
    /// do with a list of lists directly. Access is
    /// worldRankList[world].RankList[stage].Scores[rank], all 0-based.
    /// </summary>
    [System.Serializable]
    public class WorldRankData
    {
        [SerializeField]
        private List<StageRankData> rankList = new List<StageRankData>();

        public WorldRankData()
        {

        }

        public List<StageRankData> RankList
        {
            get { return rankList; }
        }
    }
    /// <summary>
    /// Number of ranking slots kept per stage. It fixes the key suffixes 1 to rankingMax and the
    /// out-of-ranking value that GetRank returns.
    /// </summary>
    private int rankingMax = 3;

    // 設定データ
    [SerializeField]
    private float mySE = 1.0f;
    [SerializeField]
    private float myBGM = 1.0f;

    // アクセサ
    public int UnlockWorld
    {
        get { return unlockWorldCount; }
    }

    public int UnlockStage
    {
        get { return unlockStageCount; }
    }

    public List<WorldRankData> WorldRankList
    {
        get { return worldRankList; }
    }

    public int RankingMax
    {
        get { return rankingMax; }
    }

    public float MySE
    {
        get { return mySE; }
    }

    public float MyBGM
    {
        get { return myBGM; }
    }

    public bool OPFlag
    {
        set
        {
            // Writes through to PlayerPrefs at once; the getter treats any nonzero stored value as
            // true.
            opFlag = (value) ? 1 : 0;
            PlayerPrefs.SetInt(ID_OP, opFlag);
        }
        get { return (opFlag == 0) ? false : true; }
    }

    public bool EDFlag
    {
        set
        {
            edFlag = (value) ? 1 : 0;
            PlayerPrefs.SetInt(ID_ED, edFlag);
        }
        get { return (edFlag == 0) ? false : true; }
    }

    void Awake()
    {
        InitAll();
    }

	// ワールドデータを削除する
    public void ResetAllWorld()
    {
        // DeleteAll removes every PlayerPrefs key of the app, not only the ellerix ones. InitAll
        // then rebuilds the fields and writes the defaults back.
        PlayerPrefs.DeleteAll();
        InitAll();

        GameScene scene = SingletonMonoBehaviour<SceneManager>.Instance.GetActiveScene<GameScene>();
        // Title visuals depend on the unlock state, so they are reset only while the title is
        // showing.
        if (scene != null && scene.State == GameScene.StateType.Title)
        {
            SingletonMonoBehaviour<WorldManager>.Instance.WorldCounter = 0;
            scene.TitleUI.Refresh();
            SingletonMonoBehaviour<Game>.Instance.ScrollCam.ResetCameraToTitle();
            SingletonMonoBehaviour<BackgroundManager>.Instance.BGCamera.ResetBGCameraToStage();
        }
    }

    // すべてのワールドを解放（チート用）
    public void UnlockAllWorld()
    {
        // デバッグのため
        unlockWorldCount = SingletonMonoBehaviour<WorldManager>.Instance.MaxWorld;
        // Unlocks up to the last stage of the last world. WorldList is 0-based, hence MaxWorld -
        // 1.
        unlockStageCount = SingletonMonoBehaviour<WorldManager>.Instance.WorldList[unlockWorldCount - 1].StageList.Count;

        PlayerPrefs.SetInt(ID_UNLOCK_WORLD, unlockWorldCount);
        PlayerPrefs.SetInt(ID_UNLOCK_STAGE, unlockStageCount);

        GameScene scene = SingletonMonoBehaviour<SceneManager>.Instance.GetActiveScene<GameScene>();
        if (scene.State == GameScene.StateType.Title)
            scene.TitleUI.Refresh();
    }

	// 次のステージをアンロックさせる
    public void UnlockNextStage()
    {
        // Passing the current frontier always passes the match check. This advances one stage
        // unless the last stage of the last world is already unlocked.
        CheckUnlockStage(unlockWorldCount, unlockStageCount);

        GameScene scene = SingletonMonoBehaviour<SceneManager>.Instance.GetActiveScene<GameScene>();
        if (scene.State == GameScene.StateType.Title)
            scene.TitleUI.Refresh();
    }

	// すべて初期化する
    private void InitAll()
    {
        InitSoundVolume();
        InitUnlock();
        InitOPED();
        InitRanking();
    }

    /*
	 * 音量設定の初期化
     * 値がなければ初期化
     */
    private void InitSoundVolume()
    {
        // SE
        if (PlayerPrefs.HasKey(ID_SE))
        {
            mySE = PlayerPrefs.GetFloat(ID_SE);
        }
        else
        {
            mySE = 1.0f;
            PlayerPrefs.SetFloat(ID_SE, mySE);
        }
        // BGM
        if (PlayerPrefs.HasKey(ID_BGM))
        {
            myBGM = PlayerPrefs.GetFloat(ID_BGM);
        }
        else
        {
            myBGM = 1.0f;
            PlayerPrefs.SetFloat(ID_BGM, myBGM);
        }

        Sound.Refresh();
    }

    /*
     * ステージ解放状態の初期化
     * ステージなど、値がなければ初期化
     */
    private void InitUnlock()
    {
        // ステージ
        if (PlayerPrefs.HasKey(ID_UNLOCK_STAGE))
        {
            unlockStageCount = PlayerPrefs.GetInt(ID_UNLOCK_STAGE);
        }
        else
        {
            unlockStageCount = 1;
            PlayerPrefs.SetInt(ID_UNLOCK_STAGE, unlockStageCount);
        }
        // ワールド
        if (PlayerPrefs.HasKey(ID_UNLOCK_WORLD))
        {
            unlockWorldCount = PlayerPrefs.GetInt(ID_UNLOCK_WORLD);
        }
        else
        {
            unlockWorldCount = 1;
            PlayerPrefs.SetInt(ID_UNLOCK_WORLD, unlockWorldCount);
        }
    }

    /*
     * 初回OP/ED表示済みフラグの初期化
     * 値がなければ初期化
     */
    private void InitOPED()
    {
        // OP
        if (PlayerPrefs.HasKey(ID_OP))
        {
            opFlag = PlayerPrefs.GetInt(ID_OP);
        }
        else
        {
            opFlag = 0;
            PlayerPrefs.SetInt(ID_OP, opFlag);
        }
        // ED
        if (PlayerPrefs.HasKey(ID_ED))
        {
            edFlag = PlayerPrefs.GetInt(ID_ED);
        }
        else
        {
            edFlag = 0;
            PlayerPrefs.SetInt(ID_ED, edFlag);
        }
    }

    /*
     * ランキング初期化
     * 値がなければ初期化
     */
    public void InitRanking()
    {
        // Cleared first so a repeat call rebuilds instead of appending. Sizes follow WorldPrefabs
        // and StagePrefabs, and nothing is sorted here.
        worldRankList.Clear();

        int wc = 0, sc = 0;
        int worldCount = SingletonMonoBehaviour<WorldManager>.Instance.WorldPrefabs.Count;
        for (wc = 0; wc < worldCount; wc++)
        {
            WorldRankData wrd = new WorldRankData();

            // ステージ記録
            int stageCount = SingletonMonoBehaviour<WorldManager>.Instance.WorldPrefabs[wc].StagePrefabs.Count;
            for (sc = 0; sc < stageCount; sc++)
            {
                StageRankData srd = CreateStageRank(wc, sc);
                wrd.RankList.Add(srd);
            }

            worldRankList.Add(wrd);
        }
    }

    // 各ステージの記録を初期化する
    private StageRankData CreateStageRank(int world, int stage)
    {
        StageRankData srd = new StageRankData();
        
        for (int i = 0; i < rankingMax; i++)
        {
            // Key example: world 0, stage 2, rank 1 gives "ellerix_ranking_w0_s2_1"; ranks are
            // 1-based in the key and 0-based in the list.
            string id = ID_RANK + "_w" + world + "_s" + stage + "_" + (i + 1);

            float score = 0.0f;
            if (PlayerPrefs.HasKey(id))
            {
                score = PlayerPrefs.GetFloat(id);
            }
            else
            {
                // A missing slot gets TimeMax + 1, so any score up to TimeMax sorts ahead of an
                // empty slot and GetRank counts the slot as beatable.
                score = SingletonMonoBehaviour<TimeManager>.Instance.TimeMax + 1.0f;
                PlayerPrefs.SetFloat(id, score);
            }

            srd.Scores.Add(score);
        }

        return srd;
    }

    // ランキング表をソートする
    void Start()
    {
        // Runs after all Awake calls and sorts each stage's list once, because CreateStageRank
        // loads slots in key order without sorting.
        for (int i = 0; i < worldRankList.Count; i++)
        {
            for (int j = 0; j < worldRankList[i].RankList.Count; j++)
            {
                SortRank(i, j);
            }
        }
    }

    // 指定したワールド/ステージのランキングが何番目かを返す
    public int GetRank(int world, int stage = 0, float score = 0)
    {
        // 圏外
        int ret = rankingMax;
        // Expects an ascending list and returns the first index whose score is strictly greater
        // than the given one, so a tie ranks below the existing entry. With 10, 20, 30: 15 gives
        // 1, 20 gives 2, and 40 gives rankingMax (3), which means out of the ranking.
        for (int i = 0; i < worldRankList[world].RankList[stage].Scores.Count; i++)
        {
            // 先に追加する配列が同じスコアなら、先に追加した数値がランクイン
            if (score < worldRankList[world].RankList[stage].Scores[i])
            {
                ret = i;
                break;
            }
        }

        return ret;
    }

    // 指定したワールド/ステージのランキングを追加する
    public void SaveRank(int world, int stage = 0, float score = 0)
    {
        // 与えられたスコアをランキングに追加する
        worldRankList[world].RankList[stage].Scores.Insert(0, score);
        // After the insert at the front and the sort, the list has rankingMax + 1 entries with the
        // largest at index rankingMax. Example: 10, 20, 30 plus 15 becomes 10, 15, 20, 30, and
        // RemoveAt drops 30.
        SortRank(world, stage);

        // 配列の要素数が多くなっているので、削除
        worldRankList[world].RankList[stage].Scores.RemoveAt(rankingMax);

        // The unlock check below gets world + 1 and stage + 1 because unlock counts are 1-based.
        // It runs for every saved score, whether or not that score entered the ranking.
        string id;

        // 該当する限界を解放する
        CheckUnlockStage(world + 1, stage + 1);

        // 保存
        for (int i = 0; i < rankingMax; i++)
        {
            // Every slot key is rewritten, because an insert can shift all lower ranks down by
            // one.
            id = ID_RANK + "_w" + world + "_s" + stage + "_" + (i + 1);
            PlayerPrefs.SetFloat(id, worldRankList[world].RankList[stage].Scores[i]);
        }
    }

	// 指定したワールド/ステージのステージを解放するかチェック
    private void CheckUnlockStage(int worldCount, int stageCount)
    {
        // 現在のアンロック状態の隣でクリアしているなら、アンロックを増加する
        if (stageCount != unlockStageCount || worldCount != unlockWorldCount)
            return;

        // 最終ステージの場合
        if (unlockWorldCount == SingletonMonoBehaviour<WorldManager>.Instance.MaxWorld &&
            unlockStageCount == SingletonMonoBehaviour<WorldManager>.Instance.WorldList[SingletonMonoBehaviour<WorldManager>.Instance.MaxWorld - 1].StageList.Count)
            return;

        // Reached only when the cleared stage is the unlock frontier and is not the final stage.
        // Example with 5 stages in world 1: frontier 1-5 becomes 6, which is over 5, so it wraps
        // to stage 1 of world 2.
        unlockStageCount++;

        if (unlockStageCount > SingletonMonoBehaviour<WorldManager>.Instance.WorldList[unlockWorldCount - 1].StageList.Count)
        {
            unlockStageCount = 1;

            if (unlockWorldCount < SingletonMonoBehaviour<WorldManager>.Instance.MaxWorld)
            {
                unlockWorldCount++;
                PlayerPrefs.SetInt(ID_UNLOCK_WORLD, unlockWorldCount);
            }
        }

        PlayerPrefs.SetInt(ID_UNLOCK_STAGE, unlockStageCount);
    }

	// 指定したSE音量を保存する
    public void SaveSE(float newSE)
    {
        mySE = newSE;
        PlayerPrefs.SetFloat(ID_SE, mySE);

        Sound.Refresh();
    }

	// 指定したBGM音量を保存する
    public void SaveBGM(float newBGM)
    {
        myBGM = newBGM;
        PlayerPrefs.SetFloat(ID_BGM, myBGM);

        Sound.Refresh();
    }

    /*
     * ワールドステージを指定して、ソートする
     * 昇順
     */
    private void SortRank(int world, int stage)
    {
        // ランキングの要素数
        var elementCount = worldRankList[world].RankList[stage].Scores.Count;

        // 順位を入れ替えるために、一時的に配列を保存しとく
        var rest = new float[elementCount];
        // Selection sort: rest is consumed by overwriting each minimum with TimeMax + 1, and sorted
        // collects the minima in order.
        var sorted = new float[elementCount];
        // Example: 30, 10, 20 yields picks 10, 20, 30. Meanwhile rest becomes 30, M, 20 and then
        // 30, M, M, where M is TimeMax + 1.
        for (int i = 0; i < elementCount; i++)
        {
            rest[i] = worldRankList[world].RankList[stage].Scores[i];
            sorted[i] = worldRankList[world].RankList[stage].Scores[i];
        }

        // 1番小さい数字から詰めるので、階級の数に比例して処理が増えていく
        for (int i = 0; i < elementCount; i++)
        {
            int minID = GetMinID(rest);
            sorted[i] = rest[minID];		// ソート後の配列作成用配列に、1番数値が小さいものを追加する
            rest[minID] = SingletonMonoBehaviour<TimeManager>.Instance.TimeMax + 1.0f;	// 1番数値が小さかったものを、限界値を超えた数値に変換して配列から除外する
        }

        for (int i = 0; i < elementCount; i++)
        {
            worldRankList[world].RankList[stage].Scores[i] = sorted[i];
        }
    }

	// 配列の中から最も小さい数値を探して、そのインデックスを返す
    private int GetMinID(float[] list)
    {
        // The first element seeds the minimum, so the TimeMax + 1 start value is never compared.
        // Strict < keeps the earliest index among equal values, and an empty array returns -1.
        float tmpMinNum = SingletonMonoBehaviour<TimeManager>.Instance.TimeMax + 1.0f;	// 配列の中から1番小さい数値を探すのに、仮置き
        int tmpMinID = -1;	// 配列の中から1番小さい数値のIDを探すのに、仮置き
        for (int i = 0; i < list.Length; i++)
        {
            // 1回目
            if (i == 0)
            {
                tmpMinNum = list[i];
                tmpMinID = i;
            }
            // 2回目以降
            else
            {
                if (list[i] < tmpMinNum)
                {
                    tmpMinNum = list[i];
                    tmpMinID = i;
                }
            }
        }

        return tmpMinID;
    }
}

}
