/*
 * Moves one object along a path of points built between a row of anchor transforms, attaches it to
 * the last anchor it uses, and later throws it loose and puts it back in its starting pose.
 * SetRouteMove starts the route, but only from None. Update then walks the points and switches to
 * Getting at the end, and SetBreakFree is accepted only in Getting. Update does nothing unless the
 * battle reports the Battle state, so every phase freezes during pause and other game states.
 */
using UnityEngine;

/// <summary>
/// スワイプゲームのキャラクター隊列管理・生成クラス
/// </summary>
public class SwipeFormation : MonoBehaviour
{
    //隊列の状態を列挙型で保存
    enum FormationStat
    {
        None,       //何もしていない
        Routing,    //貢物に誘導
        Getting,    //貢物に吸い寄せられている
        BreakFree,  //貢物から離れていっている
    }

    public SwipeBattle BattleScript;           //戦闘システム
    /// <summary>
    /// Current phase; IsRouteMoving reports true for every value except None.
    /// </summary>
    FormationStat Stat = FormationStat.None;           //隊列事の型

    /// <summary>
    /// One waypoint per gap between neighbouring anchors, so it holds one entry fewer than the
    /// array given to SetRouteMove.
    /// </summary>
    Vector3[] routePos;
    Transform[] attachTrans;//くっつくところをストック

    Transform parentPrev;           //１つ前の親
    int routeIndex = -1;            //経路番号
    Vector3 targetPos;              //目標地点
    float routeSpeed = 30f;         //移動速度

    float breakFreeTime;            //離脱処理のアニメーション経過時間
    Vector3 breakFreeMove;          //ランダムかつ垂直上げ経過ベクトル
    Vector3 getPosOrg;              //元の配置場所
    Quaternion getRotOrg;           //元の玩具向き


    float stripTime;



    //----------------------Unity自動呼び出し----------------------
    void Awake()
    {
        // The local pose captured here is the one restored when a break-free ends.
        getPosOrg = transform.localPosition;
        getRotOrg = transform.localRotation;
    }

    void Start()
    {
        stripTime = 0;
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        //ポーズ中なら処理を行わない
        if (BattleScript.GetGameStat() == SwipeBattle.GameStat.Pause)
        {
            return;
        }

        if (BattleScript.GetGameStat() != SwipeBattle.GameStat.Battle)
        {
            return;
        }

        switch (Stat)
        {
            case FormationStat.Routing:
					Vector3 direction = targetPos - transform.position;
					transform.rotation = Quaternion.LookRotation(direction);

					// The object turns to face the waypoint first, then steps along that new
					// forward at routeSpeed units per second in world space.
					transform.Translate(transform.forward * routeSpeed * Time.deltaTime, Space.World);

                    // The arrival test uses squared distance, so 0.2 means within about 0.45
                    // units.
                    if (direction.sqrMagnitude <= 0.2f)
                    {
                        if (routeIndex < routePos.Length - 1)
                        {
                            routeIndex++;

							targetPos = routePos[routeIndex];
                        }
                        else
                        {
                            // At the last waypoint the object is parented to the anchor that
                            // starts the last gap, which is the second-to-last entry of the array
                            // given to SetRouteMove.
                            Stat = FormationStat.Getting;

                            parentPrev = transform.parent;
                            transform.parent = attachTrans[routeIndex];
                        }
                    }
                break;
            case FormationStat.Getting:
                if (stripTime >0)
                {
                    stripTime -= Time.deltaTime;
                }
                break;
            case FormationStat.BreakFree:
                // The timer is decremented inside the test, so the flight lasts one second from
                // SetBreakFree.
                if ((breakFreeTime -= Time.deltaTime) > 0)
                {
                    transform.position += breakFreeMove * Time.deltaTime;
                    // Vertical speed falls by 20 units per second each second, which gives a
                    // falling arc.
                    breakFreeMove.y -= 20 * Time.deltaTime;
                }
                else
                {
                    Stat = FormationStat.None;
                    transform.localPosition = getPosOrg;
                    transform.localRotation = getRotOrg;
                }
                break;
        }

        
    }

    /// <summary>
    /// 隊列移動中かのフラグを設定
    /// </summary>
    public void SetRouteMove(bool routeMove, Transform[] lineupTop = null)
    {
        // Ignored unless idle, so a route in progress is never restarted; lineupTop must then hold
        // at least two transforms, or there is no first waypoint.
        if (routeMove == true && Stat == FormationStat.None)
        {
            Stat = FormationStat.Routing;

			routePos = new Vector3[lineupTop.Length-1];
			attachTrans = new Transform[lineupTop.Length-1];

            for(int i = 0; i < routePos.Length; i++)
            {
                Vector3 pos1 = lineupTop[i].position + Random.insideUnitSphere * 0.1f;
				Vector3 pos2 = lineupTop[i+1].position + Random.insideUnitSphere * 0.1f;

				// Each waypoint is a random point on the segment between two slightly jittered
				// neighbouring anchors; for anchors at x=0 and x=10 it lands at about 0 to 10.
				routePos[i] = Vector3.Lerp(pos1,pos2,Random.Range(0f,1f));
				attachTrans[i] = lineupTop[i];

            }

              routeIndex = 0;
			// Only the first target gets this extra jitter, and y is zeroed so the jitter never
			// changes height.
			Vector3 plusDiff = Random.insideUnitSphere* 0.02f;
			plusDiff.y = 0;
              targetPos = routePos[0] + plusDiff;
        }
    }

    /// <summary>
    /// 隊列を解いて散開させる
    /// </summary>
    public void SetBreakFree()
    {
        if (Stat == FormationStat.Getting)
        {
            Stat = FormationStat.BreakFree;
            // The parent is restored here, before the local pose is reset at the end of the
            // flight, so that pose is relative to the original parent.
            transform.parent = parentPrev;

            breakFreeTime = 1.0f;   //アニメーション1秒間
            breakFreeMove = Random.insideUnitSphere * 30f;
            if (breakFreeMove.y < 0)//上方向に飛ばす
            {
                breakFreeMove.y = -breakFreeMove.y;
            }

        }
    }

    /// <summary>
    /// 隊列移動中か
    /// </summary>
    public bool IsRouteMoving()
    {
        return (Stat != FormationStat.None ? true : false);
    }

    public void SetStripEffect()
    {
        // A new random countdown of 0.05 to 0.3 seconds starts only after the previous one has run
        // out; Update counts it down only in Getting.
        if (stripTime <= 0)
        {
            stripTime = Random.Range(0.05f, 0.3f);
        }
    }
    
}
