/*
 * Shows and removes a single obstacle overlay on a board cell. SetType binds it to the player
 * board and registers it with PlayStage, while SetAiType binds it to the opponent board and
 * registers it with OpponentStage. Release tells the two apart by whether item and node are both
 * null. It then spawns the matching destruction effect, unregisters the obstacle from that stage
 * and returns the object to the UnityPooler pool.
 */
using UnityEngine;
using DG.Tweening;

public class Obstacle : MonoBehaviour
{
    public GameObject goCloud;
    public GameObject goFire;
    public SpriteRenderer guard;
    public SpriteRenderer boulder;
    public SpriteRenderer freeze;
    public GameObject goStorm;
    public GameObject goVoid;
    public GameObject goPoison;
    public SpriteRenderer cage;
    public Item item;
    public AItem aiItem;
    public Node node;
    public ANode aiNode;
    /// <summary>
    /// The current obstacle type; Release and both effect methods read it to choose the effect and
    /// whether to tween.
    /// </summary>
    public ITEM_TYPE obstacle;

    /// <summary>
    /// Binds to the player board and clears the AI references, which sends Release down the player
    /// path. Because Release returns this object to a pool for reuse, all nine visuals are switched
    /// off first so none is left over from an earlier type.
    /// </summary>
    public void SetType(ITEM_TYPE t, Node n, Item i)
    {
        obstacle = t;
        item = i;
        node = n;
        aiItem = null;
        aiNode = null;
        PlayStage.Instance.AddObstacle(this);
        goCloud.SetActive(false);
        goFire.SetActive(false);
        guard.enabled = false;
        boulder.enabled = false;
        freeze.enabled = false;
        goStorm.SetActive(false);
        goPoison.SetActive(false);
        cage.enabled = false;
        goVoid.SetActive(false);
        // At most one visual is turned on; a type outside these nine leaves the obstacle with no
        // visual.
        if (t == ITEM_TYPE.OBSTACLE_CLOUD)
            goCloud.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_FIRE)
            goFire.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_GUARD)
            guard.enabled = true;
        else
        if (t == ITEM_TYPE.OBSTACLE_BOULDER)
            boulder.enabled = true;
        else
        if (t == ITEM_TYPE.OBSTACLE_FREEZE)
            freeze.enabled = true;
        else
        if (t == ITEM_TYPE.OBSTACLE_STORM)
            goStorm.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_POISON)
            goPoison.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_VOID)
            goVoid.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_CAGE)
            cage.enabled = true;
    }

    /// <summary>
    /// Mirrors SetType for the opponent board, but sets item and node to null, the pair that
    /// Release tests.
    /// </summary>
    public void SetAiType(ITEM_TYPE t, ANode n, AItem i)
    {
        obstacle = t;
        item = null;
        node = null;
        aiItem = i;
        aiNode = n;
        OpponentStage.Instance.AddObstacle(this);
        goCloud.SetActive(false);
        goFire.SetActive(false);
        guard.enabled = false;
        boulder.enabled = false;
        freeze.enabled = false;
        goStorm.SetActive(false);
        goPoison.SetActive(false);
        cage.enabled = false;
        goVoid.SetActive(false);
        if (t == ITEM_TYPE.OBSTACLE_CLOUD)
            goCloud.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_FIRE)
            goFire.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_GUARD)
            guard.enabled = true;
        else
        if (t == ITEM_TYPE.OBSTACLE_BOULDER)
            boulder.enabled = true;
        else
        if (t == ITEM_TYPE.OBSTACLE_FREEZE)
            freeze.enabled = true;
        else
        if (t == ITEM_TYPE.OBSTACLE_STORM)
            goStorm.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_POISON)
            goPoison.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_VOID)
            goVoid.SetActive(true);
        else
        if (t == ITEM_TYPE.OBSTACLE_CAGE)
            cage.enabled = true;
    }

    public void Release()
    {
        // Both null means an opponent obstacle. A player obstacle set up with a null node and a
        // null item would also take this branch.
        if (item == null && node == null)
        {
            ObstacleExplosionAI();
            OpponentStage.Instance.RemoveObstacle(this);
        }
        else
        {
            ObstacleExplosion();
            PlayStage.Instance.RemoveObstacle(this);
        }

        // The objective is collected on PlayStage for obstacles of either board, and skipped
        // entirely when IsSeeSawDuel is set.
        if (!ZenbeVik.IsSeeSawDuel)
            PlayStage.Instance.CollectObjective(this);
    
        // Fire is returned to the pool at once with no tween. The scale reset keeps a reused
        // instance at normal size.
        if (obstacle == ITEM_TYPE.OBSTACLE_FIRE)
        {
            transform.localScale = Vector3.one;
            gameObject.SetActive(false);
            UnityPooler.GameObjectPool.Release(gameObject);
        }
        else
        {
            // Other types grow to 1.5 over 0.3 seconds, staying visible after unregistering.
            // Deactivation and the return to the pool happen only in the completion callback.
            transform.DOScale(1.5f, 0.3f).OnComplete(() =>
            {
                transform.localScale = Vector3.one;
                gameObject.SetActive(false);
                UnityPooler.GameObjectPool.Release(gameObject);
            });
        }
    }

    /// <summary>
    /// Picks a destruction effect prefab by type, places a pooled instance at the obstacle and
    /// leaves it there. Guard, boulder and poison have no case, so they produce no effect.
    /// </summary>
    void ObstacleExplosion()
    {
        GameObject fxObj = null;
        switch (obstacle)
        {
            case ITEM_TYPE.OBSTACLE_FIRE:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_obstacle_fire_destroyed");
                break;
            case ITEM_TYPE.OBSTACLE_FREEZE:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_icebreak");
                break;
            case ITEM_TYPE.OBSTACLE_STORM:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_obstacle_zap_destroyed");
                break;
            case ITEM_TYPE.OBSTACLE_CLOUD:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_obstacle_cloud_destroyed");
                break;
            case ITEM_TYPE.OBSTACLE_CAGE:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_cage_destroyed");
                break;
            case ITEM_TYPE.OBSTACLE_VOID:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_obstacle_void_destroyed");
                break;
        }
        // fxObj is null when the type has no case or Resources.Load finds nothing at the path.
        if (fxObj != null)
        {
            GameObject go = UnityPooler.GameObjectPool.Get(fxObj);
            go.transform.position = transform.position;
        }
    }
    
    /// <summary>
    /// Opponent-board version that covers only freeze, cloud, cage and void, so fire and storm
    /// obstacles there vanish with no effect.
    /// </summary>
    void ObstacleExplosionAI()
    {
        GameObject fxObj = null;
        switch (obstacle)
        {
            case ITEM_TYPE.OBSTACLE_FREEZE:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/AI/fx_ai_icebreak");
                break;
            case ITEM_TYPE.OBSTACLE_CLOUD:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/AI/fx_ai_obstacle_cloud_destroyed");
                break;
            case ITEM_TYPE.OBSTACLE_CAGE:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_ai_cage_destroyed");
                break;
            case ITEM_TYPE.OBSTACLE_VOID:
                fxObj = Resources.Load<GameObject>("Effects/Explosion/fx_ai_obstacle_void_destroyed");
                break;
        }
        if (fxObj != null)
        {
            GameObject go = UnityPooler.GameObjectPool.Get(fxObj);
            go.transform.position = transform.position;
        }
    }
}
