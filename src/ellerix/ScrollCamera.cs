/*
 * Moves the camera between stage positions. ScrollTo records start and end, turns off each child
 * BoxCollider2D object and sets the scrolling flag, and Update interpolates over scrollTime. On
 * finishing, Update calls WorldManager.EndScroll, then the gimmick, ground and enemy AreaCheck
 * calls, and turns the colliders back on. The Reset methods jump at once to a position built from
 * originPos, captured in Awake.
 */
using UnityEngine;

namespace ellerix
{

public class ScrollCamera : MonoBehaviour
{
    private bool isScrolling;
    [SerializeField]
    [Header("1回分のスクロール時間")]
    private float scrollTime = 1.0f;
    private float timer;
    private Vector3 start = Vector3.zero;
    private Vector3 end = Vector3.zero;
    private Vector3 originPos;
    private BoxCollider2D[] hitBoxes;

    public bool IsScrolling
    {
        get { return isScrolling; }
    }

    public float ScrollTime
    {
        get { return scrollTime; }
    }

    void Awake()
    {
        originPos = transform.localPosition;
        hitBoxes = this.GetComponentsInChildren<BoxCollider2D>();
    }

    void Update()
    {
        if (isScrolling)
        {
            timer += Time.deltaTime;

            // Vector3.Lerp clamps t to 0..1, so the frame that passes scrollTime lands exactly on
            // end.
            transform.localPosition = Vector3.Lerp(start, end, timer / scrollTime);

            if (scrollTime < timer)
            {
                timer = 0;

                SingletonMonoBehaviour<WorldManager>.Instance.EndScroll();
                SingletonMonoBehaviour<GimmickManager>.Instance.AreaCheck();
                SingletonMonoBehaviour<GroundManager>.Instance.AreaCheck();
                SingletonMonoBehaviour<EnemyManager>.Instance.AreaCheck();

                foreach (var h in hitBoxes)
                {
                    h.gameObject.SetActive(true);
                }

                isScrolling = false;
            }
        }
    }

	// タイトルへスクロールする
    public void ResetCameraToTitle(int world = 0)
    {
        Vector3 pos = originPos;
        pos.x = 0;
        pos.y = SingletonMonoBehaviour<WorldManager>.Instance.TitleStageList[world].transform.localPosition.y + Constant.STAGE_PX.y / 2.0f;
        transform.localPosition = pos;
    }

	// 指定したステージへスクロールする
    public void ResetCameraToStage(int world = 0, int stage = 0)
    {
        Vector3 pos = originPos;
        // Stage 0 gives x = STAGE_PX.x, one stage width ahead of the stage index. Adding half a
        // stage height centres y on the stage.
        pos.x = (stage + 1) * Constant.STAGE_PX.x;
        pos.y = SingletonMonoBehaviour<WorldManager>.Instance.WorldList[world].StageList[stage].transform.localPosition.y + Constant.STAGE_PX.y / 2.0f;
        transform.localPosition = pos;
    }

	// 背景カメラをスクロールさせる
    public void ResetBGCameraToStage(int world = 0, int stage = 0)
    {
        Vector3 pos = originPos;
        // Each stage step moves x by STAGE_PX.x / MaxStage, the same step BGScroll adds. So n
        // completed BGScroll calls from stage 0 reach the x that stage n gives here.
        pos.x += Constant.STAGE_PX.x / SingletonMonoBehaviour<WorldManager>.Instance.MaxStage * stage;
        pos.y = world * Constant.STAGE_PX.y;
        transform.localPosition = pos;
    }

	// オフセット付きでターゲットへスクロールする
    private void ScrollTo(Vector3 target, Vector3 offset)
    {
        start = transform.localPosition;
        end = target + offset;
        timer = 0;

        foreach (var h in hitBoxes)
        {
            h.gameObject.SetActive(false);
        }

        isScrolling = true;
    }

	// 背景カメラもスクロールさせる
    public void BGScroll()
    {
        Vector3 nextCameraPos = new Vector3(
                    transform.localPosition.x + Constant.STAGE_PX.x / SingletonMonoBehaviour<WorldManager>.Instance.MaxStage,
                    transform.localPosition.y,
                    originPos.z);

        ScrollTo(nextCameraPos, Vector3.zero);
    }

	// 指定したステージへスクロールする
    public void StageScroll(Vector3 stagePos)
    {
        // The x offset is half the grid width minus one cell, four cells for a 10-cell grid. The y
        // offset is half a stage height, and the end z becomes stagePos.z plus originPos.z.
        Vector3 cameraOffset = new Vector3(
                    Constant.GRID_PX * (Constant.GRID_SIZE.x / 2.0f - 1.0f),
                    Constant.STAGE_PX.y / 2.0f,
                    originPos.z);

        ScrollTo(stagePos, cameraOffset);
    }
}

}
