/*
 * Models one board piece: its type, color and busy flags, and its swap, destroy and drop
 * animations. A drag picks a direction and animates a swap with LeanTween. When the swap finishes,
 * predicted matches decide whether it is committed, with special combos resolved, or rolled back.
 * A destroy runs two DOTween tweens: the halfway fade fires effects on the node and neighbours,
 * and the full-length scale scores the piece, spawns any queued `next` type and returns the object
 * to the pool. The destroying, dropping and changing flags gate `Swappable`, and the board
 * counters `destroyingItems`, `droppingItems`, `score` and `dropTime` are shared with every other
 * piece. `SetNode` must run before anything that reads `node`.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

// Represent every item in the board
public class Item : MonoBehaviour
{
    public static int ITEM_NO = 0;

    [Header("Parent")]
    public PlayStage board;
    public Node node;

    [Header("Variables")]
    public int itemNo;
    public int color;
    public ITEM_TYPE type = ITEM_TYPE.NONE;
    /// <summary>
    /// Type spawned in this node when the destroy completes. `NONE` leaves the node empty. The swap
    /// logic sets it to a row, column or rainbow gem when four or five match.
    /// </summary>
    public ITEM_TYPE next = ITEM_TYPE.NONE;
    /// <summary>
    /// Combo effect applied in `OnStartDestroy` instead of the type's own explosion. `NONE` matches
    /// no branch there, so the partner of a combo plays no power effect of its own.
    /// </summary>
    public BREAKER_EFFECT effect = BREAKER_EFFECT.NORMAL;
    /// <summary>
    /// Index into `PowerUpController.Instance.powerUpItems` for ability gems. It must be in range
    /// before `SetAbility`, `UseAbility` or `DoClick` run.
    /// </summary>
    public int ability;
    /// <summary>
    /// World target the piece slides to during the first half of a destroy. `Vector3.zero` means
    /// stay in place.
    /// </summary>
    public Vector3 destroyPos;
    /// <summary>
    /// Busy flags. Any one of them set makes `Swappable` false. Only `ReleaseItem` clears
    /// `changing`.
    /// </summary>
    public bool destroying;
    public bool dropping;
    public bool changing;
    /// <summary>
    /// Set by `DestroyObstacleFire`. It stops `OnStartDestroy` from exploding node obstacles and
    /// forces the plain gem explosion.
    /// </summary>
    public bool destroyingFire;
    /// <summary>
    /// When set, the bomb and sweep destroys skip their follow-up `FindMatches` pass.
    /// </summary>
    public bool destroyingFinal;

    /// <summary>
    /// The transaction for the swap in progress. Its presence alone defines `IsSwapping`.
    /// `ResetSwap` and `ReleaseItem` clear it.
    /// </summary>
    [Header("Swap")]
    public SwapTransaction swapTrx;

    [Header("Drop")]
    public List<Vector3> dropPath;
    /// <summary>
    /// Time since level load at which the last drop finished.
    /// </summary>
    public float lastDropTime;

    [Header("[ Flying Object ]")]
    public GameObject flyingObj;

    [Header("[ Render ]")]
    public GameObject goSubIcon;

    [Header("[ Obstacle ]")]
    public Obstacle obstacle;

    [Header("[ Particles scaled ]")]
    public ParticleSystem[] fxParticles;

    [Header("Check")]
    public bool nextSound = true;

    object _tweenSwapScale = null;
    /// <summary>
    /// LeanTween ids. Zero means no tween is tracked, and each one is reset to zero when its tween
    /// completes or is cancelled.
    /// </summary>
    int _tweenSwapPos1 = 0, _tweenSwapPos2 = 0;
    int _tweenSwapPosBack1 = 0, _tweenSwapPosBack2 = 0;
    int _tweenDropPos = 0;

    // cache
    Counter _counter;
    Animator _animator;
    SpriteRenderer _renderer;
    SpriteRenderer _subRenderer;
    SpriteRenderer _obstacleRenderer;
    /// <summary>
    /// Base particle start sizes, recorded in `Awake` in the same order as `fxParticles`. The grow
    /// and restore code indexes both lists together, so `fxParticles` must keep its length after
    /// `Awake`.
    /// </summary>
    List<float> particleSizes = new List<float>();

    // swap
    Vector3 _mousePostion = Vector3.zero;
    Vector3 _deltaPosition = Vector3.zero;
    Vector3 _swapDirection = Vector3.zero;
    /// <summary>
    /// Arms the drag for one swap attempt. `OnMouseDown` sets it, and it is cleared once a drag
    /// passes the threshold, whether or not a swap follows.
    /// </summary>
    bool swaponce = false;
    /// <summary>
    /// Direction sent over the network with the swap.
    /// </summary>
    SWAP_DIRECTION _lastDir;

    // Property
    public bool
        IsSwapping {
        // A piece counts as swapping for as long as it holds a transaction, from
        // `SwapTransaction.Add` until a reset or release.
        get {
            return swapTrx != null;
        }
    }
    public SpriteRenderer
        SprRenderer {
        get {
            return _renderer;
        }
    }
    public SpriteRenderer
        ObstacleRenderer {
        get {
            return _obstacleRenderer;
        }
    }

    /// <summary>
    /// Caches components and the particle base sizes once, before any other call uses them.
    /// </summary>
    void Awake ()
    {
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();

        if (goSubIcon != null) {
            _subRenderer = goSubIcon.GetComponent<SpriteRenderer>();
        }
        if (_animator != null) {
            // The Animator stays off until `PlayDrop` or `PlayBounce` needs it.
            _animator.enabled = false;
        }
        for ( int a = 0; a < fxParticles.Length; a++ ) {
            particleSizes.Add(fxParticles[a].startSize);
        }
    }

    /// <summary>
    /// A piece can be dragged only if its type allows swapping and it is not destroying, dropping,
    /// changing or already in a swap.
    /// </summary>
    public bool Swappable ()
    {
        if ( !ItemDef.Swappable(type) ) {
            return false;
        }
        if ( destroying || dropping || changing || IsSwapping ) {
            return false;
        }
        return true;
    }

    public bool Matchable ()
    {
        return ItemDef.Matchable(type);
    }

    public bool Movable ()
    {
        return ItemDef.Movable(type);
    }

    public bool Destroyable ()
    {
        return ItemDef.Destroyable(type);
    }

    public bool IsNormalGem ()
    {
        return ItemDef.IsNormal(type);
    }

    public bool IsWildWeed ()
    {
        return ItemDef.IsWildWeed(type);
    }

    public bool IsZappedGem ()
    {
        return ItemDef.IsZapped(type);
    }

    public bool IsStone ()
    {
        return ItemDef.IsStone(type);
    }

    public bool IsObstableGem ()
    {
        return ItemDef.IsObstacle(type);
    }

    public bool IsObstacleFreeze ()
    {
        return type == ITEM_TYPE.OBSTACLE_FREEZE;
    }

    public bool IsObstacleBoulder ()
    {
        return type == ITEM_TYPE.OBSTACLE_BOULDER;
    }

    public bool IsRowPowerGem ()
    {
        return ItemDef.IsRowPower(type);
    }

    public bool IsColPowerGem ()
    {
        return ItemDef.IsColPower(type);
    }

    public bool IsBombPowerGem ()
    {
        return ItemDef.IsBombPower(type);
    }

    public bool IsColoredPowerGem ()
    {
        return ItemDef.IsColoredPower(type);
    }

    public bool IsCrossPowerGem ()
    {
        return ItemDef.IsCrossPower(type);
    }

    public bool IsRainbowPowerGem ()
    {
        return ItemDef.IsRainbow(type);
    }

    public bool IsSpecialPowerGem ()
    {
        return ItemDef.IsSpecial(type);
    }

    /// <summary>
    /// Chooses a row gem for a mostly horizontal swap and a column gem otherwise. For example, a
    /// direction of (1.2, 0.1) gives a row gem, and (0.2, -1.1) gives a column gem. An exact tie
    /// goes to column.
    /// </summary>
    public void SetNextColRowPowerGem (Vector3 direction)
    {
        if ( Mathf.Abs(direction.x) > Mathf.Abs(direction.y) ) {
            next = ItemDef.GetRowGem(color);
        } else {
            next = ItemDef.GetColGem(color);
        }
    }

    /// <summary>
    /// Sync data after put into a node
    /// </summary>
    public void SetNode (Node targetNode)
    {
        // Only the item's side of the link is set here; `node.item` is not assigned.
        node = targetNode;
        transform.SetParent(targetNode.transform);
    }

    public void ReloadSprite ()
    {
        Configure.ToggleSprite(_renderer);
    }

    /// <summary>
    /// Turns the piece into a plain type with color and sprite taken from it, and drops any
    /// item-owned obstacle back to its pool.
    /// </summary>
    public void SetGeneral (ITEM_TYPE t)
    {
        type = t;
        color = ItemDef.GetColor(t);
        _renderer.sprite = Configure.ItemSprite(t);
        _renderer.color = Color.white;
        // A rainbow keeps whatever enabled state its renderer already had, while every other type
        // is forced visible.
        if ( t != ITEM_TYPE.GEM_RAINBOW ) {
            _renderer.enabled = true;
        }
        if ( obstacle != null ) {
            obstacle.Release();
            obstacle = null;
        }
    }

    /// <summary>
    /// Makes the piece an ability gem: it registers itself as the power-up's `useItem` and shows
    /// the ability icon on the sub-renderer. `_subRenderer` exists only if `goSubIcon` was assigned
    /// before `Awake`, so ability pieces need it.
    /// </summary>
    public void SetAbility (ITEM_TYPE t, int nPowerIndex)
    {
        type = t;
        ability = nPowerIndex;
        PowerUpItem item = PowerUpController.Instance.powerUpItems[ability];
        item.useItem = this;
        _subRenderer.sprite = Configure.AbilitySprite(item.activeData);
        _subRenderer.enabled = true;
        _renderer.sprite = Configure.AbilityBgSprite(item.activeData);
        _renderer.color = Color.white;

        if ( obstacle != null ) {
            obstacle.Release();
            obstacle = null;
        }
    }

    public void UseAbility (OnAbilityUsed callback)
    {
        // The swap lock is taken and released within this one synchronous call, so it covers only
        // the visual setup below. The callback runs after the lock is already released.
        PlayStage.Instance.lockSwap = true;

        PowerUpItem item = PowerUpController.Instance.powerUpItems[ability];
        _subRenderer.sprite = Configure.AbilitySprite(item.activeData);
        _subRenderer.enabled = true;
        _renderer.enabled = true;
        _renderer.sprite = Configure.AbilityBgSprite(item.activeData);

        AbilityExplosion(item.itemColor);

        // Kills the grow and shrink tweens tagged with this object as their id before starting the
        // ability's own untagged grow to 1.3.
        DOTween.Kill(this);
        SetSortingOrder(3);
        transform.DOScale(1.3f, 0.5f);

        PlayStage.Instance.lockSwap = false;

        if ( callback != null ) {
            callback();
        }
    }

    /// <summary>
    /// Item-owned obstacles (freeze, poison, void, cage, boulder) become a child of the piece and
    /// change its type. Node-owned obstacles (cloud, guard, storm, fire) are parented to the node
    /// and leave the item's type unchanged. Any other type only re-enables the renderer.
    /// </summary>
    public void SetObstacle (ITEM_TYPE t)
    {
        _renderer.enabled = true;
        switch ( t ) {
            case ITEM_TYPE.OBSTACLE_FREEZE:
            case ITEM_TYPE.OBSTACLE_POISON:
            case ITEM_TYPE.OBSTACLE_VOID:
            case ITEM_TYPE.OBSTACLE_CAGE: {
                type = t;
                GameObject goObstacle = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>(Configure.Obstacle()));
                goObstacle.transform.SetParent(transform);
                goObstacle.transform.localPosition = Vector3.zero;
                obstacle = goObstacle.GetComponent<Obstacle>();
                obstacle.SetType(t, null, this);
            }
            break;
            case ITEM_TYPE.OBSTACLE_BOULDER: {
                type = t;
                GameObject goObstacle = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>(Configure.Obstacle()));
                goObstacle.transform.SetParent(transform);
                goObstacle.transform.localPosition = Vector3.zero;
                obstacle = goObstacle.GetComponent<Obstacle>();
                obstacle.SetType(t, null, this);
                // A boulder hides the gem sprite, so only the obstacle graphic shows.
                _renderer.enabled = false;
            }
            break;
            case ITEM_TYPE.OBSTACLE_CLOUD:
            case ITEM_TYPE.OBSTACLE_GUARD:
            case ITEM_TYPE.OBSTACLE_STORM:
            case ITEM_TYPE.OBSTACLE_FIRE: {
                // Node-owned obstacles are placed at this item's local position inside the node
                // and receive no item reference.
                GameObject goObstacle = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>(Configure.Obstacle()));
                goObstacle.transform.SetParent(node.transform);
                goObstacle.transform.localPosition = transform.localPosition;
                node.obstacle = goObstacle.GetComponent<Obstacle>();
                node.obstacle.SetType(t, node, null);
            }
            break;
        }
    }

    /// <summary>
    /// `SetGeneral` runs first, so any previous obstacle is released before the counter child is
    /// attached.
    /// </summary>
    public void SetZapGem (ITEM_TYPE t)
    {
        SetGeneral(t);
        GameObject counter = Util.AddChild(gameObject, Resources.Load<GameObject>(Configure.Counter()));
        _counter = counter.GetComponent<Counter>();
        // The counter starts at `timerGemCount` and reports back through the CounterZero event
        // using this piece's `itemNo`.
        _counter.SetInfo(itemNo, Configure.Instance.timerGemCount, type);

        // explosion
        GameObject goExplosion = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_gem_zapped"));
        goExplosion.transform.position = transform.position;
        ParticleSystem ps = goExplosion.GetComponent<ParticleSystem>();
        ps.startColor = Configure.ItemToTimerColor(color);

        // Subscribes for this piece's countdown. `OnCounterZero` or `ReleaseItem` unsubscribes it.
        UnityEventManager.StartListeningIntEvent("CounterZero", OnCounterZero);
    }

    // Components
    void OnMouseDown ()
    {
        // Records where the press began and arms one swap attempt. The grow tweens carry this
        // object as their id, so `OnMouseUp`'s `DOTween.Kill(this)` can stop them.
        if ( PlayStage.UserSwapable && Swappable() ) {
            _mousePostion = Input.mousePosition;
            _deltaPosition = Vector3.zero;
            swaponce = true;
            SetSortingOrder(1);
            for ( int a = 0; a < fxParticles.Length; a++ ) {
                fxParticles[a].startSize = particleSizes[a] * Configure.Instance.swapGrowScale;
            }

            // abilities no increase
            if ( type == ITEM_TYPE.GEM_ABILITY1 || type == ITEM_TYPE.GEM_ABILITY2 || type == ITEM_TYPE.GEM_ABILITY3 ) {
                // Ability gems shrink to 0.7 on press, while every other type grows by
                // `swapGrowScale`.
                transform.DOScale(Vector3.one * 0.7f, Configure.Instance.swapTime).SetId(this);
            } else {
                transform.DOScale(Vector3.one * Configure.Instance.swapGrowScale, Configure.Instance.swapTime).SetId(this);
            }
        }
    }

    void OnMouseDrag ()
    {
        if ( PlayStage.UserSwapable && Swappable() && swaponce) {
            // The delta is start minus current, so it points opposite to the drag. Dragging right
            // gives a negative x.
            _deltaPosition = _mousePostion - Input.mousePosition;
            // A direction is chosen only once per swap. `ResetSwap` returns it to zero.
            if ( _swapDirection == Vector3.zero ) {
                float _angle = Vector3.Angle(Vector3.right, _deltaPosition.normalized);
                // The angle from the right axis is unsigned, from 0 to 180. Drags between 30 and
                // 60 degrees or between 120 and 150 degrees, whether up or down, are ignored as
                // ambiguous. For example, a delta of (10, 10) gives 45 degrees and is skipped,
                // while (10, 2) gives about 11 degrees and proceeds.
                if ( (_angle > 30 && _angle < 60) || (_angle > 120 && _angle < 150) ) {
                    return;
                }
                
                SwapDirection(_deltaPosition);
            }
        }
    }

    void OnMouseUp ()
    {
        // While the tutorial mask is up, release is ignored and the piece keeps its pressed scale
        // and sorting order.
        if ( PlayStage.Instance.goFTUEMask.activeInHierarchy ) {
            return;
        }
        SetSortingOrder(0);
        // Stops the press tweens, then tweens the piece back to unit scale and base particle
        // sizes.
        DOTween.Kill(this);
        ScaleNormal();
    }

    public void OnClicked ()
    {
        // Clicks are handled only while the stage reports `IsMatchEnd` as true.
        if (!PlayStage.Instance.IsMatchEnd) {
            return;
        }
        DoClick();
    }

    public void DoClick ()
    {
        if (ItemDef.IsClickable(type)) {
            // The click is broadcast by grid position before it is applied locally.
            NetworkSender.SendPlayerClick(node.i, node.j);
            if (ItemDef.IsAbility(type)) {
                // `UseAbility` calls this callback synchronously at its end, so the type change
                // below happens within the same click.
                UseAbility(() => {
                    PowerUpItem item = PowerUpController.Instance.powerUpItems[ability];
                    item.OnUsePressed();
                    // Each listed `activeData.type` converts the ability piece into a single
                    // breaker type. Code 114 picks column when `RandomRange` returns 0 and row
                    // otherwise. Unlisted codes leave the type as it is.
                    if (item.activeData.type == 114) {
                        int randomIndex = PlayStage.RandomRange(0, 2);
                        if (randomIndex == 0) {
                            type = ITEM_TYPE.GEM_SINGLE_COL;
                        } else {
                            type = ITEM_TYPE.GEM_SINGLE_ROW;
                        }
                    } else if (item.activeData.type == 136) {
                        type = ITEM_TYPE.GEM_SINGLE_COL;
                    } else if (item.activeData.type == 137) {
                        type = ITEM_TYPE.GEM_SINGLE_ROW;
                    } else if (item.activeData.type == 100) {
                        type = ITEM_TYPE.GEM_SINGLE_BOMB;
                    } else if (item.activeData.type == 141) {
                        type = ITEM_TYPE.GEM_SINGLE_CROSS;
                    }
                });
            } else {
                // Non-ability clickable pieces are destroyed directly, and then the after-swap
                // match pass runs.
                DestroyItem();
                FindMatches();
            }
        }
    }

    /// <summary>
    /// Starts a swap in a given direction without a drag. The neighbour in that direction must
    /// exist, because its item is read unconditionally.
    /// </summary>
    public void DoSwap (SWAP_DIRECTION dir)
    {
        Node nodeTo = null;
        if ( dir == SWAP_DIRECTION.LEFT ) {
            _swapDirection = Vector3.left;
            nodeTo = node.LeftNeighbor();
        } else if ( dir == SWAP_DIRECTION.RIGHT ) {
            _swapDirection = Vector3.right;
            nodeTo = node.RightNeighbor();
        } else if ( dir == SWAP_DIRECTION.TOP ) {
            _swapDirection = Vector3.up;
            nodeTo = node.TopNeighbor();
        } else {
            nodeTo = node.BottomNeighbor();
            _swapDirection = Vector3.down;
        }
        // Send network message to clients
        _lastDir = dir;
        // The next line reads `swapTrx.nodeFrom`, so it relies on `Add` having attached the
        // transaction to this piece.
        SwapTransaction.Add(node, nodeTo, node.item, nodeTo.item);
        NetworkSender.SendPlayerSwap(swapTrx.nodeFrom.i, swapTrx.nodeFrom.j, _lastDir);
        Swap();
    }

    /// <summary>
    /// Turns a drag delta past the device drag threshold into a swap with an adjacent swappable
    /// piece, or a reset if there is none. Deltas under the threshold do nothing and leave the drag
    /// armed.
    /// </summary>
    void SwapDirection(Vector3 delta) {
        _deltaPosition = delta;
        _lastDir = SWAP_DIRECTION.NONE;
        Node nodeTo = null;
        if(Vector3.Magnitude(_deltaPosition) > PhysicalDragThreshold.CalculatedDragThresHold) {
            // Because the delta is inverted, a positive x means a leftward drag and maps to LEFT
            // below. Likewise, a positive y means a downward drag and maps to BOTTOM. When |x|
            // equals |y|, no axis is set and neither a swap nor a reset happens, but `swaponce` is
            // still cleared.
            if (Mathf.Abs(_deltaPosition.x) > Mathf.Abs(_deltaPosition.y) && _deltaPosition.x > 0) {
                _swapDirection.x = 1;
            } else if (Mathf.Abs(_deltaPosition.x) > Mathf.Abs(_deltaPosition.y) && _deltaPosition.x < 0) {
                _swapDirection.x = -1;
            } else if (Mathf.Abs(_deltaPosition.x) < Mathf.Abs(_deltaPosition.y) && _deltaPosition.y > 0) {
                _swapDirection.y = 1;
            } else if (Mathf.Abs(_deltaPosition.x) < Mathf.Abs(_deltaPosition.y) && _deltaPosition.y < 0) {
                _swapDirection.y = -1;
            }
            // check wall
            if (_swapDirection.x > 0) {
                // left
                _lastDir = SWAP_DIRECTION.LEFT;
                // The target must exist, hold an item, and have that item currently swappable.
                // Otherwise `nodeTo` stays null and the swap falls through to `ResetSwap`.
                if (node != null && node.LeftNeighbor() != null && node.LeftNeighbor().item != null && node.LeftNeighbor().item.Swappable()) {
                    nodeTo = node.LeftNeighbor();
                }
            } else if (_swapDirection.x < 0) {
                _lastDir = SWAP_DIRECTION.RIGHT;
                // right
                if (node != null && node.RightNeighbor() != null && node.RightNeighbor().item != null && node.RightNeighbor().item.Swappable()) {
                    nodeTo = node.RightNeighbor();
                }
            } else if (_swapDirection.y > 0) {
                // bottom
                _lastDir = SWAP_DIRECTION.BOTTOM;
                if (node != null && node.BottomNeighbor() != null && node.BottomNeighbor().item != null && node.BottomNeighbor().item.Swappable()) {
                    nodeTo = node.BottomNeighbor();
                }
            } else if (_swapDirection.y < 0) {
                // top
                _lastDir = SWAP_DIRECTION.TOP;
                if (node != null && node.TopNeighbor() != null && node.TopNeighbor().item != null && node.TopNeighbor().item.Swappable()) {
                    nodeTo = node.TopNeighbor();
                }
            }
            // Swap or not
            if (nodeTo != null && nodeTo.item != null && nodeTo.item.Swappable()) {
                // Send network message to clients
                SwapTransaction.Add(node, nodeTo, node.item, nodeTo.item);
                // The network message is sent before the local animation starts.
                NetworkSender.SendPlayerSwap(swapTrx.nodeFrom.i, swapTrx.nodeFrom.j, _lastDir);
                Swap();
            } else {
                ResetSwap();
            }
            // One swap attempt per press. Later drag events are ignored until the next
            // `OnMouseDown`.
            swaponce = false;
        }
    }

    /// <summary>
    /// Moves the two pieces to each other's slots over `swapTime`. Only the first tween carries the
    /// start and complete callbacks, so `OnStartSwap` and `OnCompleteSwap` run once, on the
    /// initiating piece. Nothing happens without a direction and a transaction.
    /// </summary>
    public void Swap ()
    {
        if ( _swapDirection != Vector3.zero && swapTrx != null) {
            _tweenSwapPos1 = LeanTween.move(gameObject, swapTrx.nodeTo.itemPosition, Configure.Instance.swapTime)
                .setOnStart(() => {
                    OnStartSwap();
                })
                .setOnComplete(() => {
                    OnCompleteSwap();
                })
                .id;
            // The partner's tween id is kept here so `CancelSwap` can stop it.
            _tweenSwapPos2 = LeanTween.move(swapTrx.itemTo.gameObject, swapTrx.nodeFrom.itemPosition, Configure.Instance.swapTime)
                .id;
            ScaleNormal();
        }
    }

    /// <summary>
    /// Stops any forward or return swap tweens still running, then rolls the transaction back.
    /// </summary>
    public void CancelSwap ()
    {
        // A pair is cancelled together when either tween is still active, and both ids are then
        // reset to zero.
        if ( LeanTween.isTweening(_tweenSwapPos1) || LeanTween.isTweening(_tweenSwapPos2) ) {
            LeanTween.cancel(_tweenSwapPos1);
            LeanTween.cancel(_tweenSwapPos2);
            _tweenSwapPos1 = 0;
            _tweenSwapPos2 = 0;
        }
        if ( LeanTween.isTweening(_tweenSwapPosBack1) || LeanTween.isTweening(_tweenSwapPosBack2) ) {
            LeanTween.cancel(_tweenSwapPosBack1);
            LeanTween.cancel(_tweenSwapPosBack2);
            _tweenSwapPosBack1 = 0;
            _tweenSwapPosBack2 = 0;
        }
        // rollback swap trx
        SwapTransaction.Rollback(swapTrx);
    }

    public void OnStartSwap ()
    {
        SetSortingOrder(1);
        if ( ItemDef.IsClickable(type) ) {
            SpecialItemButton btn = GetComponent<SpecialItemButton>();
            if ( btn != null ) {
                btn.Cancel();
            }
        }
        AudioManager.Instance.SwapAudio();
        PlayStage.Instance.LastCleanWeed = false;
        board.HideHint();
        // Setting the board's `dropTime` to 1 resets the score multiplier that `OnCompleteDestroy`
        // applies, so each player swap starts a new chain.
        board.dropTime = 1;
    }

    public void OnCompleteSwap ()
    {
        SetSortingOrder(0);
        _tweenSwapPos1 = 0;
        _tweenSwapPos2 = 0;
        // The transaction can be gone by the time the tween completes, in which case only the
        // sorting order and ids are reset.
        if ( swapTrx == null ) {
            return;
        }
        // `match1` predicts matches for the partner placed at this piece's original node, and
        // `match2` for this piece placed at the partner's node.
        int match1 = swapTrx.nodeFrom.PredictMatches(swapTrx.itemTo, FIND_DIRECTION.NONE, 3);
        int match2 = swapTrx.nodeTo.PredictMatches(swapTrx.itemFrom, FIND_DIRECTION.NONE, 3);
        // A rainbow swapped with anything except a zapped gem counts even without a line match.
        bool rainbowOnly = false;
        Item target = swapTrx.itemTo;
        if ( IsRainbowPowerGem() ) {
            if ( target.IsZappedGem() ) {
                rainbowOnly = false;
            } else {
                rainbowOnly = true;
            }
        } else if ( target.IsRainbowPowerGem() ) {
            if ( IsZappedGem() ) {
                rainbowOnly = false;
            } else {
                rainbowOnly = true;
            }
        }
        // With no predicted match on either side and no rainbow combo, the pieces tween back. The
        // rollback happens in `OnCompleteSwapBack`.
        if ( match1 <= 0 && match2 <= 0 && !rainbowOnly ) {
            _tweenSwapPosBack1 = LeanTween.move(gameObject, swapTrx.nodeFrom.itemPosition, Configure.Instance.swapTime).setOnStart(() => {
                OnStartSwapBack();
            }).setOnComplete(() => {
                OnCompleteSwapBack();
            })
                .id;
            _tweenSwapPosBack2 = LeanTween.move(swapTrx.itemTo.gameObject, swapTrx.nodeTo.itemPosition, Configure.Instance.swapTime).id;
        } else {
            SwapTransaction.Commit(swapTrx);
            // The combo helpers run in a fixed order, and each one checks the types as they stand.
            // A helper that turns a rainbow into a single breaker type stops the ones after it,
            // `RainbowDestroy` included, from treating it as a rainbow.
            if ( rainbowOnly ) {
                CrossSweepDestroy(this, target);
                BigBombDestroy(this, target);
                ExplosiveSweepDestroy(this, target);
                RainbowDestroy(this, target);
            } else {
                if ( !Configure.Instance.noSpecialGem ) {
                    // A four-match on either side takes priority over a five-match on the other.
                    // Positions are already swapped here. For example, if this piece moved one
                    // cell right, this minus target is (+nodeSize, 0), which yields a row gem.
                    if ( match2 == 4 ) {
                        // This piece sits at `nodeTo`, which `match2` scored, so it gets the
                        // `next` type.
                        SetNextColRowPowerGem(this.transform.position - target.transform.position);
                    } else if ( match1 == 4 ) {
                        target.SetNextColRowPowerGem(this.transform.position - target.transform.position);
                    } else if ( match2 >= 5 ) {
                        next = ITEM_TYPE.GEM_RAINBOW;
                    } else if ( match1 >= 5 ) {
                        target.next = ITEM_TYPE.GEM_RAINBOW;
                    }
                }
                FindMatches();
            }
        }
    }

    public void OnStartSwapBack ()
    {
        SetSortingOrder(1);
        AudioManager.Instance.SwapBackAudio();
    }

    /// <summary>
    /// After the return tween, the transaction is undone and both pieces are back in their original
    /// nodes.
    /// </summary>
    public void OnCompleteSwapBack ()
    {
        SetSortingOrder(0);
        _tweenSwapPosBack1 = 0;
        _tweenSwapPosBack2 = 0;
        // rollback swap trx
        SwapTransaction.Rollback(swapTrx);
    }

    /// <summary>
    /// Clears this piece's swap state only. The partner's `swapTrx`, if any, is untouched.
    /// </summary>
    public void ResetSwap ()
    {
        DOTween.Kill(this);
        ScaleNormal();
        SetSortingOrder(0);
        _swapDirection = Vector3.zero;
        swapTrx = null;
    }

    /// <summary>
    /// Returns the piece to a blank state and then to the pool. It is reached from
    /// `OnCompleteDestroy` after the board counters are settled.
    /// </summary>
    public void ReleaseItem ()
    {
        ResetSwap();
        if ( _counter != null ) {
            Destroy(_counter.gameObject);
            // Its counter never reached zero, so the CounterZero listener is removed here.
            UnityEventManager.StopListeningIntEvent("CounterZero", OnCounterZero);
        }
        // Deactivates the object before its fields are reset and it is handed back to the pool.
        gameObject.SetActive(false);
        _renderer.color = Color.white;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        destroying = false;
        dropping = false;
        changing = false;
        destroyingFire = false;
        destroyingFinal = false;
        swapTrx = null;
        type = ITEM_TYPE.NONE;
        next = ITEM_TYPE.NONE;
        effect = BREAKER_EFFECT.NORMAL;
        destroyPos = Vector3.zero;
        _animator.enabled = false;
        // `Drop` can add iTween components, so they are stopped and removed here, and a pooled
        // piece starts without a stale path tween. Clearing `dropping` first also makes any
        // pending `OnCompleteDrop` do nothing.
        iTween.Stop(gameObject);
        foreach ( iTween tween in GetComponents<iTween>() ) {
            Destroy(tween);
        }

        UnityPooler.GameObjectPool.Release(gameObject);
    }

    /// <summary>
    /// Restores base particle sizes and tweens the piece back to unit scale. This tween has no id,
    /// so `DOTween.Kill(this)` does not stop it.
    /// </summary>
    void ScaleNormal ()
    {
        for ( int a = 0; a < fxParticles.Length; a++ ) {
            fxParticles[a].startSize = particleSizes[a];
        }
        transform.DOScale(Vector3.one, Configure.Instance.swapTime);
    }

    /// <summary>
    /// The sub-icon and every child particle renderer are placed one above the main sprite. Nothing
    /// changes if the main renderer is missing.
    /// </summary>
    public void SetSortingOrder (int order)
    {
        if ( _renderer != null ) {
            _renderer.sortingOrder = order;
            if ( _subRenderer != null ) {
                _subRenderer.sortingOrder = order + 1;
            }
            // increase specific ParticleSystemRenderer sorting order
            ParticleSystemRenderer[] ps = GetComponentsInChildren<ParticleSystemRenderer>();
            foreach ( ParticleSystemRenderer psr in ps ) {
                psr.sortingOrder = order + 1;
            }
        }
    }

    /// <summary>
    /// Moves the piece to another sorting layer. Children are stacked by discovery order, at
    /// `order` plus their index plus one.
    /// </summary>
    public void SetSortingOrder (string layerName, int order)
    {
        if ( _renderer != null ) {
            _renderer.sortingLayerName = layerName;
            _renderer.sortingOrder = order;
            if ( _subRenderer != null ) {
                _subRenderer.sortingOrder = order + 1;
            }
            // increase specific ParticleSystemRenderer sorting order
            ParticleSystemRenderer[] ps = GetComponentsInChildren<ParticleSystemRenderer>();
            for ( int a = 0; a < ps.Length; a ++) {
                ps[a].sortingLayerName = layerName;
                ps[a].sortingOrder = order + (a + 1);
            }
            // `GetComponentsInChildren` also returns this object's own `SpriteRenderer`, so the
            // order set above for the main and sub renderers is replaced by the stacked value.
            SpriteRenderer[] sprs = GetComponentsInChildren<SpriteRenderer>();
            for ( int a = 0; a < sprs.Length; a++ ) {
                sprs[a].sortingLayerName = layerName;
                sprs[a].sortingOrder = order + (a + 1);
            }
        }
    }

    /// <summary>
    /// Generate a new item for item except parameter item
    /// </summary>
    public void GenerateColor (ITEM_TYPE except)
    {
        // generate a random color
        List<ITEM_TYPE> types = new List<ITEM_TYPE>();
        // Candidates are the available gem types that match neither the top, left nor right
        // neighbour and differ from `except`. The bottom neighbour is not checked.
        for ( int a = 0; a < ZenbeVik.AvailableGems.Count; a++ ) {
            // This local hides the field of the same name, so only the neighbours' types are
            // compared here.
            ITEM_TYPE type = ZenbeVik.AvailableGems[a];
            bool canGenerate = true;
            Node neighbor = null;
            // +--+
            // |  N
            // +--+
            // NNN
            // +--+
            // N  |
            // +--+
            neighbor = node.TopNeighbor();
            if ( neighbor != null && neighbor.item != null && neighbor.item.type == type ) {
                canGenerate = false;
            }
            neighbor = node.LeftNeighbor();
            if ( neighbor != null && neighbor.item != null && neighbor.item.type == type ) {
                canGenerate = false;
            }
            neighbor = node.RightNeighbor();
            if ( neighbor != null && neighbor.item != null && neighbor.item.type == type ) {
                canGenerate = false;
            }
            if ( canGenerate && type != except ) {
                types.Add(type);
            }
        }
        // Fallback when every type is ruled out: a random available gem, which may still equal a
        // neighbour's type.
        int index = PlayStage.RandomRange(0, ZenbeVik.AvailableGems.Count);
        ITEM_TYPE itemType = ZenbeVik.AvailableGems[index];
        if ( types.Count > 0 ) {
            itemType = types[PlayStage.RandomRange(0, types.Count)];
        }
        if ( itemType == except ) {
            // Only the fallback can equal `except`, so it steps to the next type with wraparound.
            // For example, with 6 gems and index 5 equal to `except`, `++index % 6` gives 0.
            itemType = ZenbeVik.AvailableGems[++index % ZenbeVik.AvailableGems.Count];
        }
        node.ChangeItem(itemType);
    }

    public void RestoreZappedGem ()
    {
        if ( _counter != null ) {
            _counter.PlayRestore();
        }
    }

    //---------------- Expansion --------------------
    public bool DestroyItem (bool checkAround = true, bool forceRemoveHP = false)
    {
        // Returns true only if a destroy actually starts. Frozen pieces, pieces already destroying
        // and non-destroyable types return false.
        if (!Destroyable()) {
            return false;
        }
        // A frozen piece is not removed. Its node is recoloured through `ChangeNormalGemColor` and
        // the board rescans for matches instead.
        if ( IsObstacleFreeze() ) {
            node.ChangeNormalGemColor(color, 0, false);
            board.FindMatches();
            return false;
        }
        if ( destroying ) {
            return false;
        }
        destroying = true;
        // Each started destroy adds one to the board counter. `OnCompleteDestroy` takes it back
        // off.
        board.destroyingItems++;
        SpriteRenderer itemRenderer = GetComponent<SpriteRenderer>();
        // Effects fire halfway through. For example, with `destroyTime` 0.4, `OnStartDestroy` runs
        // at 0.2 seconds and `OnCompleteDestroy` at 0.4.
        itemRenderer.DOFade(0.5f, Configure.Instance.destroyTime / 2).OnComplete(() => {
            OnStartDestroy(checkAround, forceRemoveHP);
        });
        if ( destroyPos != Vector3.zero ) {
            transform.DOMove(destroyPos, Configure.Instance.destroyTime / 2);
        }
        for ( int a = 0; a < fxParticles.Length; a++ ) {
            fxParticles[a].startSize = particleSizes[a] * Configure.Instance.swapGrowScale;
        }
        // This full-length scale tween ends the destroy and releases the piece.
        transform.DOScale(Vector3.one * Configure.Instance.swapGrowScale, Configure.Instance.destroyTime).SetEase(GemAnimCurves.Instance.destroyCurve).OnComplete(() => {
            OnCompleteDestroy();
        });

        return true;
    }

    /// <summary>
    /// Destroys an ability piece without hitting neighbours: it shrinks to zero instead of growing,
    /// and it is deregistered from the stage first.
    /// </summary>
    public void DestroyAbility()
    {
        if (destroying)
            return;

        destroying = true;
        PlayStage.Instance.RemoveAbility(this);
        board.destroyingItems++;
        SpriteRenderer itemRenderer = GetComponent<SpriteRenderer>();
        itemRenderer.DOFade(0.5f, Configure.Instance.destroyTime / 2).OnComplete(() => {
            OnStartDestroy(false, false);
        });
        for (int a = 0; a < fxParticles.Length; a++) {
            fxParticles[a].startSize = particleSizes[a] * Configure.Instance.swapGrowScale;
        }
        transform.DOScale(Vector3.zero, Configure.Instance.destroyTime).SetEase(Ease.InBack).OnComplete(() => {
            OnCompleteDestroy();
        });
        // A recovery match pass runs 0.1 seconds later, without the UserSwap event.
        FindMatches(false);
    }

    /// <summary>
    /// A boulder is handled by exploding its node's obstacle, while anything else is destroyed with
    /// the fire flag set so that `OnStartDestroy` skips node obstacles.
    /// </summary>
    public void DestroyObstacleFire ()
    {
        if ( type == ITEM_TYPE.OBSTACLE_BOULDER ) {
            // dirty hack to avoid Fire being blocked by Boulder
            node.ObstacleExplode();
        } else {
            destroyingFire = true;
            DestroyItem(false, false);
            FindMatches(false);
        }
    }

    /// <summary>
    /// The guard comes before `DestroyItem`'s freeze branch, so a piece already destroying is not
    /// recoloured again.
    /// </summary>
    public void DestroyFinal ()
    {
        if ( destroying ) {
            return;
        }
        DestroyItem(false, false);
    }

    /// <summary>
    /// Runs at the halfway point of a destroy. It damages the node unless a guard covers it,
    /// collects power-up charge and objectives, updates the stage's weed, stone or rainbow tallies,
    /// and then triggers the piece's explosion.
    /// </summary>
    public void OnStartDestroy (bool checkAround, bool forceRemoveHP)
    {
        if ( node != null ) {
            // A guard obstacle on the node blocks the HP damage, but not the obstacle explosion
            // below.
            if ( !node.HasObstacleGuard ) {
                node.HpExplode(forceRemoveHP);
            }
            // do not explode obstacle for Fire since it could be next to a blocking Boulder
            if ( !destroyingFire ) {
                node.ObstacleExplode();
            }
        }
        
        // powerup charge
        PlayStage.Instance.CollectChargePowerup(this);
        // objective count
        if(!ZenbeVik.IsSeeSawPlay)
            PlayStage.Instance.CollectObjective(this);

        // level objective for WildWeed and Stone
        if ( IsWildWeed() ) {
            PlayStage.Instance.RemoveWildWeed(this);
        } else if ( IsStone() ) {
            PlayStage.Instance.RemoveStone(this);
        } else if ( IsRainbowPowerGem() ) {
            PlayStage.Instance.RemoveRainBow(this);
        }
        if ( obstacle != null ) {
            obstacle.Release();
            obstacle = null;
        }

        // The neighbour destroy is skipped when `checkAround` is false, as in fire, final and
        // ability destroys.
        if ( checkAround ) {
            PlayStage.Instance.DestroyNeighborItems(this);
        }

        // power
        if ( effect == BREAKER_EFFECT.EXPLOSIVE_SWEEP_COL ) {
            BigColumnBreakerExplosion();
        } else if ( effect == BREAKER_EFFECT.EXPLOSIVE_SWEEP_ROW ) {
            BigRowBreakerExplosion();
        } else if ( effect == BREAKER_EFFECT.CROSS_SWEEP ) {
            CrossBreakerExplosion();
        } else if ( effect == BREAKER_EFFECT.BIG_BOMB ) {
            BigBombExplosion();
        } else if ( effect == BREAKER_EFFECT.NORMAL ) {
            // With a plain effect, the piece's type picks its own explosion. Weeds and stones
            // produce none.
            if ( IsNormalGem() || IsZappedGem() || destroyingFire ) {
                GemExplosion();
            } else if ( IsWildWeed() ) {
                // no effect
            } else if ( IsStone() ) {
                // no effect
            } else if ( IsBombPowerGem() ) {
                BombBreakerExplosion();
            } else if ( IsRainbowPowerGem() ) {
                RainbowExplosion();
            } else if ( IsColPowerGem() ) {
                ColumnBreakerExplosion();
            } else if ( IsRowPowerGem() ) {
                RowBreakerExplosion();
            } else if ( IsCrossPowerGem() ) {
                CrossBreakerExplosion();
            }
        }
    }

    public void OnCompleteDestroy ()
    {
        // The score gain is multiplied by the board's `dropTime`. For example, a `scoreItem` of 10
        // with `dropTime` 3 adds 30. Each swap resets `dropTime` to 1.
        board.score += Configure.Instance.scoreItem * board.dropTime;
        if ( IsNormalGem() ) {
            PlayStage.Instance.AddColorScore(color);
        }
        // The sounds depend on the queued type's family and are muted when `nextSound` is false.
        // The node then generates the new piece in this slot.
        if( next != ITEM_TYPE.NONE ) {
            if ( ItemDef.IsBombPower(next) ) {
                if ( nextSound ) {
                    AudioManager.Instance.BombAudio();
                }
            } else if ( ItemDef.IsRowPower(next) || ItemDef.IsColPower(next) ) {
                if ( nextSound ) {
                    AudioManager.Instance.SweepAudio();
                }
            } else if ( ItemDef.IsRainbow(next) ) {
                if ( nextSound ) {
                    AudioManager.Instance.RainbowAudio();
                }
            }
            node.GenerateItem(next);
        } else {
            // With nothing queued, the node is left empty for the drop logic to refill.
            node.item = null;
        }

        // The counters are adjusted and the piece released only while a destroy is in progress.
        if ( destroying ) {
            board.destroyingItems--;
            // A piece destroyed mid-fall gives back its dropping count here. After `ReleaseItem`
            // clears `dropping`, `OnCompleteDrop` no longer does so.
            if ( dropping ) {
                board.droppingItems--;
            }
            ReleaseItem();
        }
    }

    /// <summary>
    /// Clears `destroying` once a full destroy duration has passed. It must be started as a
    /// coroutine.
    /// </summary>
    public IEnumerator ResetDestroying ()
    {
        yield return new WaitForSeconds(Configure.Instance.destroyTime);
        destroying = false;
    }

    // -------------------- special breaks -----------------------
    void FindMatches (bool afterSwap = true)
    {
        // Coroutines need an active object, so an inactive or released piece skips the match pass.
        if ( gameObject.activeInHierarchy ) {
            if ( afterSwap ) {
                StartCoroutine(RunFindMatch());
            } else {
                StartCoroutine(RunFindMatchRecovery());
            }
        }
    }

    IEnumerator RunFindMatch ()
    {
        // Waits for the end of frame so that this frame's destroys and spawns are in place before
        // the board scans.
        yield return new WaitForEndOfFrame();
        board.FindMatches(() => {
        });
        yield return new WaitForSeconds(0.2f);
        // Announces the player move 0.2 seconds after the scan starts.
        UnityEventManager.TriggerIntEvent("UserSwap", 1);
    }

    IEnumerator RunFindMatchRecovery ()
    {
        // The recovery pass waits 0.1 seconds and raises no event.
        yield return new WaitForSeconds(0.1f);
        board.FindMatches();
    }

    /// <summary>
    /// Plays the explosion sound and spawns the color-specific pooled effect for the six gem types.
    /// Other types get the sound only.
    /// </summary>
    void GemExplosion ()
    {
        AudioManager.Instance.GemExplodeAudio();
        GameObject fxPrefab = null;
        switch ( type ) {
            case ITEM_TYPE.GEM_WATER: {
                fxPrefab = Resources.Load<GameObject>("Effects/Explosion/fx_gem_blue");
            }
            break;
            case ITEM_TYPE.GEM_LIFE: {
                fxPrefab = Resources.Load<GameObject>("Effects/Explosion/fx_gem_green");
            }
            break;
            case ITEM_TYPE.GEM_EARTH: {
                fxPrefab = Resources.Load<GameObject>("Effects/Explosion/fx_gem_orange");
            }
            break;
            case ITEM_TYPE.GEM_WIND: {
                fxPrefab = Resources.Load<GameObject>("Effects/Explosion/fx_gem_purple");
            }
            break;
            case ITEM_TYPE.GEM_WARMTH: {
                fxPrefab = Resources.Load<GameObject>("Effects/Explosion/fx_gem_red");
            }
            break;
            case ITEM_TYPE.GEM_SOLAR: {
                fxPrefab = Resources.Load<GameObject>("Effects/Explosion/fx_gem_yellow");
            }
            break;
        }
        if ( fxPrefab != null ) {
            GameObject goExplosion = UnityPooler.GameObjectPool.Get(fxPrefab);
            goExplosion.transform.position = transform.position;
        } 
    }

    public void WildWeedExplosion ()
    {
    }

    public void StoneExplosion ()
    {
    }

    /// <summary>
    /// Clears the larger area around the node and then places the bomb effect on the node's slot.
    /// </summary>
    void BigBombExplosion ()
    {
        AudioManager.Instance.BombMergeExplodeAudio();
        DoubleBombDestroy();
        GameObject goExplosion = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_breaker_bomb"));
        if ( goExplosion != null ) {
            goExplosion.transform.position = node.itemPosition;
        } 
    }

    void BombBreakerExplosion ()
    {
        AudioManager.Instance.BombExplodeAudio();
        BombDestroy();
        GameObject goExplosion = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_breaker_bomb"));
        if ( goExplosion != null ) {
            goExplosion.transform.position = node.itemPosition;
        } 
    }

    /// <summary>
    /// The double-rainbow flag changes only the sound. The effect is placed on the node's slot
    /// either way.
    /// </summary>
    public void RainbowExplosion ( bool isDoubleRainbow = false)
    {
        if ( isDoubleRainbow ) {
            AudioManager.Instance.RainbowMergeExplodeAudio();
        } else {
            AudioManager.Instance.RainbowExplodeAudio();
        }
        GameObject goExplosion = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_breaker_rainbow"));
        if ( goExplosion != null ) {
            ParticleSystem[] particles = goExplosion.GetComponentsInChildren<ParticleSystem>();
            foreach ( ParticleSystem ps in particles ) {
                // Every child particle system is recoloured from this piece's color, keeping its
                // own alpha. An unknown color falls back to white.
                Color32 c = ps.startColor;
                switch ( color ) {
                    case ItemDef.COLOR_WATER: {
                        ps.startColor = new Color32(0, 171, 255, c.a);
                    }
                    break;
                    case ItemDef.COLOR_LIFE: {
                        ps.startColor = new Color32(83, 255, 0, c.a);
                    }
                    break;
                    case ItemDef.COLOR_EARTH: {
                        ps.startColor = new Color32(255, 142, 0, c.a);
                    }
                    break;
                    case ItemDef.COLOR_WIND: {
                        ps.startColor = new Color32(203, 44, 238, c.a);
                    }
                    break;
                    case ItemDef.COLOR_WARMTH: {
                        ps.startColor = new Color32(255, 0, 0, c.a);
                    }
                    break;
                    case ItemDef.COLOR_SOLAR: {
                        ps.startColor = new Color32(255, 216, 0, c.a);
                    }
                    break;
                    default: {
                        ps.startColor = new Color32(255, 255, 255, c.a);
                    }
                    break;
                }
            }
            goExplosion.transform.position = node.itemPosition;
        } 
    }

    void ColumnBreakerExplosion ()
    {
        AudioManager.Instance.SweepExplodeAudio();
        QuestManager.Instance.Complete(QuestDef.QUEST_USE_SWEEP_POWERUPS);
        ColSweepDestroy();
    }

    void BigColumnBreakerExplosion ()
    {
        AudioManager.Instance.SweepExplodeAudio();
        // The blast covers three adjacent columns centred on this item. A column beyond the left
        // edge is skipped, since -1 would sweep this item's own column.
        if ( node.j > 0 )
            ColSweepDestroy(node.j - 1);
        ColSweepDestroy(node.j);
        ColSweepDestroy(node.j + 1);
    }

    void CrossBreakerExplosion ()
    {
        AudioManager.Instance.SweepMergeExplodeAudio();
        ColSweepDestroy();
        RowSweepDestroy();
    }

    void RowBreakerExplosion ()
    {
        AudioManager.Instance.SweepExplodeAudio();
        QuestManager.Instance.Complete(QuestDef.QUEST_USE_SWEEP_POWERUPS);
        RowSweepDestroy();
    }

    void BigRowBreakerExplosion ()
    {
        AudioManager.Instance.SweepExplodeAudio();
        // The row blast has the same shape and the same top-edge guard as the column one above.
        if ( node.i > 0 )
            RowSweepDestroy(node.i - 1);
        RowSweepDestroy(node.i);
        RowSweepDestroy(node.i + 1);
    }

    /// <summary>
    /// Places the bloom effect at the piece's transform position, not the node slot. It is
    /// recoloured only when `isBloomColored` is on.
    /// </summary>
    void AbilityExplosion (int powerupColor)
    {
        AudioManager.Instance.BombExplodeAudio();
        GameObject goExplosion = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_bloom"));
        if (goExplosion != null) {
            ParticleSystem[] particles = goExplosion.GetComponentsInChildren<ParticleSystem>();
            if (Configure.Instance.isBloomColored) {
                foreach (ParticleSystem ps in particles) {
                    // Tinting stops at the first particle system named glow. That system and every
                    // one listed after it keep their own colours.
                    if (ps.name == "glow")
                        break;
                    Color32 c = ps.startColor;
                    switch (powerupColor) {
                        case ItemDef.COLOR_WATER: {
                                ps.startColor = new Color32(0, 171, 255, c.a);
                            }
                            break;
                        case ItemDef.COLOR_LIFE: {
                                ps.startColor = new Color32(83, 255, 0, c.a);
                            }
                            break;
                        case ItemDef.COLOR_EARTH: {
                                ps.startColor = new Color32(255, 142, 0, c.a);
                            }
                            break;
                        case ItemDef.COLOR_WIND: {
                                ps.startColor = new Color32(203, 44, 238, c.a);
                            }
                            break;
                        case ItemDef.COLOR_WARMTH: {
                                ps.startColor = new Color32(255, 0, 0, c.a);
                            }
                            break;
                        case ItemDef.COLOR_SOLAR: {
                                ps.startColor = new Color32(255, 216, 0, c.a);
                            }
                            break;
                        default: {
                                ps.startColor = new Color32(255, 255, 255, c.a);
                            }
                            break;
                    }
                }
            }
            goExplosion.transform.position = this.transform.position;
        }
    }

    /// <summary>
    /// Destroys every item in the larger area around the node, skipping boulders, with forced HP
    /// removal. Unlike `BombDestroy`, it adds no combo count and always runs a match pass.
    /// </summary>
    void DoubleBombDestroy ()
    {
        QuestManager.Instance.Complete(QuestDef.QUEST_USE_BOMB_POWERUPS);
        List<Item> items = PlayStage.Instance.ItemAround25(node);
        for (int a = 0; a < items.Count; a++) {
            if ( items[a] != null && !items[a].IsObstacleBoulder() ) {
                if ( items[a].IsRainbowPowerGem() ) {
                    // A rainbow caught in the blast also clears every gem of one random color.
                    board.DestroyRainbow(ItemDef.GetColor( PowerUpController.Instance.GetRandomGem() ));
                }
                items[a].DestroyItem(true, true);
            }
        }
        FindMatches();
    }

    /// <summary>
    /// Destroys the items around the node, skipping boulders. Each rainbow and colored power gem
    /// caught adds one to the combo count.
    /// </summary>
    void BombDestroy ()
    {
        QuestManager.Instance.Complete(QuestDef.QUEST_USE_BOMB_POWERUPS);
        List<Item> items = board.ItemAround(node);
        for (int a = 0; a < items.Count; a++) {
            if ( items[a] != null && !items[a].IsObstacleBoulder() ) {
                if ( items[a].IsRainbowPowerGem() ) {
                    PlayStage.Instance.ComboCount++;
                    board.DestroyRainbow(ItemDef.GetColor( PowerUpController.Instance.GetRandomGem() ));
                }
                if ( items[a].IsColoredPowerGem() ) {
                    PlayStage.Instance.ComboCount++;
                }
                items[a].DestroyItem(true, true);
            }
        }
        // Inside a final cascade, the match pass is left out.
        if ( !destroyingFinal ) {
            FindMatches();
        }
    }

    /// <summary>
    /// `col` of -1 sweeps this piece's own column, and any other value sweeps that column. This
    /// piece is already destroying, so meeting it again in the list does nothing.
    /// </summary>
    void ColSweepDestroy (int col = -1)
    {
        List<Node> items = new List<Node>();
        if ( col == -1 ) {
            items = board.ColumnItems(node.i, node.j);
        } else {
            items = board.ColumnItems(node.i, col);
        }
        // Both extents start at 0, so the stripe targets always include world y = 0. For example,
        // with nodes at y 1, 2 and 3, `minY` stays 0 and `maxY` becomes 3.
        float minY = 0, maxY = 0;
        for (int a = 0; a < items.Count; a++) {
            if ( minY > items[a].itemPosition.y ) {
                minY = items[a].itemPosition.y;
            }
            if ( maxY < items[a].itemPosition.y ) {
                maxY = items[a].itemPosition.y;
            }

            if ( items[a].item != null ) {
                if ( items[a].item.IsRainbowPowerGem() ) {
                    PlayStage.Instance.ComboCount++;
                    board.DestroyRainbow(ItemDef.GetColor( PowerUpController.Instance.GetRandomGem() ));
                }
                if ( items[a].item.IsColoredPowerGem() ) {
                    PlayStage.Instance.ComboCount++;
                }
                // Swept items destroy their own neighbours and remove HP by force, so combos
                // cascade through the board.
                items[a].item.DestroyItem(true, true);
            }
        }
        GameObject goExplosion = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_sweep_center"));
        GameObject stripeUp = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_sweep"));
        GameObject stripeDown = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_sweep"));
        if ( goExplosion != null ) {
            goExplosion.transform.position = node.itemPosition;
        }
        if ( stripeUp != null && stripeDown != null ) {
            stripeUp.transform.position = node.itemPosition;
            stripeDown.transform.position = node.itemPosition;
            float offset = 0;
            // `stripeUp` travels to the lowest y and `stripeDown` to the highest. Each is returned
            // to the pool when its tween ends.
            stripeUp.transform.DOMoveY(minY - offset, 0.7f).SetEase(Ease.OutExpo).OnComplete(() => {
                UnityPooler.GameObjectPool.Release(stripeUp);
            });
            stripeDown.transform.DOMoveY(maxY + offset, 0.7f).SetEase(Ease.OutExpo).OnComplete(() => {
                UnityPooler.GameObjectPool.Release(stripeDown);
            });
        }
        if ( !destroyingFinal ) {
            FindMatches();
        }
    }

    /// <summary>
    /// `row` of -1 sweeps this piece's row and any other value sweeps that row. The stripes spread
    /// to the row's x extents, which, as in the column sweep, always include 0.
    /// </summary>
    public void RowSweepDestroy (int row = -1)
    {
        List<Node> items = new List<Node>();
        if ( row == -1 ) {
            items = board.RowItems(node.i, node.j);
        } else {
            items = board.RowItems(row, node.j);
        }
        float minX = 0, maxX = 0;
        for (int a = 0; a < items.Count; a++) {
            if ( minX > items[a].itemPosition.x ) {
                minX = items[a].itemPosition.x;
            }
            if ( maxX < items[a].itemPosition.x ) {
                maxX = items[a].itemPosition.x;
            }
            if ( items[a].item != null ) {
                if ( items[a].item.IsRainbowPowerGem() ) {
                    PlayStage.Instance.ComboCount++;
                    board.DestroyRainbow(ItemDef.GetColor( PowerUpController.Instance.GetRandomGem() ));
                }
                if ( items[a].item.IsColoredPowerGem() ) {
                    PlayStage.Instance.ComboCount++;
                }
                items[a].item.DestroyItem(true, true);
            }
        }
        GameObject goExplosion = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_sweep_center"));
        GameObject stripeLeft = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_sweep"));
        GameObject stripeRight = UnityPooler.GameObjectPool.Get(Resources.Load<GameObject>("Effects/Explosion/fx_sweep"));
        if ( goExplosion != null ) {
            goExplosion.transform.position = node.itemPosition;
        }
        if ( stripeLeft != null && stripeRight != null ) {
            stripeLeft.transform.position = node.itemPosition;
            stripeRight.transform.position = node.itemPosition;
            float offset = 0;
            stripeLeft.transform.DOMoveX(minX - offset, 0.7f).SetEase(Ease.OutExpo).OnComplete(() => {
                UnityPooler.GameObjectPool.Release(stripeLeft);
            });
            stripeRight.transform.DOMoveX(maxX + offset, 0.7f).SetEase(Ease.OutExpo).OnComplete(() => {
                UnityPooler.GameObjectPool.Release(stripeRight);
            });
        }
        if ( !destroyingFinal ) {
            FindMatches();
        }
    }

    /// <summary>
    /// Resolves a rainbow combo. A rainbow with a normal gem, colored power gem, fire or void
    /// clears the partner's color and removes only the rainbow. Two rainbows clear the board
    /// pattern and both pieces. Other pairs do nothing.
    /// </summary>
    public void RainbowDestroy (Item thisItem, Item otherItem)
    {
        if ( !thisItem.Destroyable() || !otherItem.Destroyable() ) {
            return;
        }
        if ( thisItem.IsRainbowPowerGem() ) {
            if ( otherItem.IsNormalGem() || otherItem.IsColoredPowerGem() || otherItem.type == ITEM_TYPE.OBSTACLE_FIRE || otherItem.type == ITEM_TYPE.OBSTACLE_VOID ) {
                board.DestroyRainbow(otherItem.color);
                thisItem.DestroyItem(true, false);
            } else if ( otherItem.IsRainbowPowerGem() ) {
                board.DestroyDoubleRainbow();
                thisItem.DestroyItem(true, false);
                otherItem.DestroyItem(true, false);
            }
        } else if ( otherItem.IsRainbowPowerGem() ) {
            if ( thisItem.IsNormalGem() || thisItem.IsColoredPowerGem() || thisItem.type == ITEM_TYPE.OBSTACLE_FIRE || thisItem.type == ITEM_TYPE.OBSTACLE_VOID ) {
                board.DestroyRainbow(thisItem.color);
                otherItem.DestroyItem(true, false);
            } else if ( thisItem.IsRainbowPowerGem() ) {
                board.DestroyDoubleRainbow();
                thisItem.DestroyItem(true, false);
                otherItem.DestroyItem(true, false);
            }
        }
    }

    void CrossSweepDestroy (Item thisItem, Item otherItem)
    {
        if ( thisItem == null || otherItem == null ) {
            return;
        }
        // Two line breakers merge: one carries the cross effect and the other is emptied of
        // effects, so the cross fires once.
        if ( (thisItem.IsRowPowerGem() || thisItem.IsColPowerGem()) && (otherItem.IsRowPowerGem() || otherItem.IsColPowerGem()) ) {
            thisItem.effect = BREAKER_EFFECT.CROSS_SWEEP;
            otherItem.effect = BREAKER_EFFECT.NONE;
            thisItem.DestroyItem();
            otherItem.DestroyItem();
            FindMatches();
        } else if ( (thisItem.IsRowPowerGem() && otherItem.IsRainbowPowerGem()) || (thisItem.IsColPowerGem() && otherItem.IsRainbowPowerGem() ) ) {
            thisItem.effect = BREAKER_EFFECT.CROSS_SWEEP;
            otherItem.effect = BREAKER_EFFECT.NONE;
            // The rainbow is converted to a single column breaker, so the rainbow helpers called
            // after this one in `OnCompleteSwap` no longer see it.
            otherItem.type = ITEM_TYPE.GEM_SINGLE_COL;
            thisItem.DestroyItem();
            otherItem.DestroyItem();
            FindMatches();
        } else if ( (thisItem.IsRainbowPowerGem() && otherItem.IsRowPowerGem()) || (thisItem.IsRainbowPowerGem() && otherItem.IsColPowerGem()) ) {
            thisItem.effect = BREAKER_EFFECT.CROSS_SWEEP;
            otherItem.effect = BREAKER_EFFECT.NONE;
            thisItem.type = ITEM_TYPE.GEM_SINGLE_COL;
            thisItem.DestroyItem();
            otherItem.DestroyItem();
            FindMatches();
        }
    }

    /// <summary>
    /// Two bombs, or a bomb with a rainbow, become one big-bomb blast carried by `thisItem`. A
    /// rainbow in the pair is first turned into a single bomb.
    /// </summary>
    void BigBombDestroy(Item thisItem, Item otherItem)
    {
        if (thisItem == null || otherItem == null) {
            return;
        }
        if (thisItem.IsBombPowerGem() && otherItem.IsBombPowerGem()) {
            thisItem.effect = BREAKER_EFFECT.BIG_BOMB;
            otherItem.effect = BREAKER_EFFECT.NONE;
            thisItem.DestroyItem();
            otherItem.DestroyItem();
            FindMatches();
        } else if ( thisItem.IsBombPowerGem() && otherItem.IsRainbowPowerGem() ) {
            thisItem.effect = BREAKER_EFFECT.BIG_BOMB;
            otherItem.effect = BREAKER_EFFECT.NONE;
            otherItem.type = ITEM_TYPE.GEM_SINGLE_BOMB;
            thisItem.DestroyItem();
            otherItem.DestroyItem();
            FindMatches();
        } else if ( thisItem.IsRainbowPowerGem() && otherItem.IsBombPowerGem() ) {
            thisItem.effect = BREAKER_EFFECT.BIG_BOMB;
            otherItem.effect = BREAKER_EFFECT.NONE;
            thisItem.type = ITEM_TYPE.GEM_SINGLE_BOMB;
            thisItem.DestroyItem();
            otherItem.DestroyItem();
            FindMatches();
        }
    }

    /// <summary>
    /// A line breaker paired with a bomb gets the explosive sweep effect and grows before
    /// destroying. The bomb is not destroyed here; its type alone is swapped for a random gem, and
    /// its sprite is left unchanged.
    /// </summary>
    void ExplosiveSweepDestroy(Item thisItem, Item otherItem)
    {
        if (thisItem == null || otherItem == null) {
            return;
        }
        if ( (thisItem.IsRowPowerGem() || thisItem.IsColPowerGem()) && otherItem.IsBombPowerGem() ) {
            if ( thisItem.IsRowPowerGem() ) {
                thisItem.effect = BREAKER_EFFECT.EXPLOSIVE_SWEEP_ROW;
            } else if ( thisItem.IsColPowerGem() ) {
                thisItem.effect = BREAKER_EFFECT.EXPLOSIVE_SWEEP_COL;
            }
            otherItem.type = PowerUpController.Instance.GetRandomGem();
            // The destroy happens when the grow tween completes, after `changingTime`.
            thisItem.ChangeToBig();
        } else if ( (otherItem.IsRowPowerGem() || otherItem.IsColPowerGem()) && thisItem.IsBombPowerGem() ) {
            if ( otherItem.IsRowPowerGem() ) {
                otherItem.effect = BREAKER_EFFECT.EXPLOSIVE_SWEEP_ROW;
            } else if ( otherItem.IsColPowerGem() ) {
                otherItem.effect = BREAKER_EFFECT.EXPLOSIVE_SWEEP_COL;
            }
            thisItem.type = PowerUpController.Instance.GetRandomGem();
            otherItem.ChangeToBig();
        }
    }

    /// <summary>
    /// Breaks one piece by itself: it broadcasts the grid position, clears a random color if the
    /// piece is a rainbow, and destroys it without hitting neighbours.
    /// </summary>
    void SingleBreakerDestroy ()
    {
        NetworkSender.SendSingleBreak(node.i, node.j);
        PlayStage.Instance.HideHint();
        if( IsRainbowPowerGem() ) {
            PlayStage.Instance.DestroyRainbow(ItemDef.GetColor(PowerUpController.Instance.GetRandomGem()));
        }
        DestroyItem(false, true);
        FindMatches();
    }

    void ChangeToBig ()
    {
        if ( changing ) {
            return;
        }
        // Stays set until `ReleaseItem`, which blocks swaps and repeated growth in the meantime.
        changing = true;
        SetSortingOrder(1);
        for ( int a = 0; a < fxParticles.Length; a++ ) {
            fxParticles[a].startSize = particleSizes[a] * 2.5f;
        }
        transform.DOScale(Vector3.one * 2.5f, Configure.Instance.changingTime).OnComplete(() => {
            DestroyItem();
            FindMatches();
        });
    }

    /// <summary>
    /// Animates the piece into its node. A prepared path of more than one point uses an iTween
    /// path. Otherwise, any offset over 0.1 uses a single LeanTween move with a distance-based
    /// curve. A piece already in place only clears its flag.
    /// </summary>
    public void Drop ()
    {
        if ( dropping ) {
            return;
        }
        dropping = true;
        if ( dropPath.Count > 1 ) {
            board.droppingItems++;
            // Prepends points one node apart until the path starts at the current height. For
            // example, with node size 1, the piece at y 5 and the path starting at y 3, dropCount
            // goes 2, 1, 0 and points at y 4 and y 5 are inserted.
            float dropCount = transform.position.y - dropPath[0].y;
            while ( dropCount > 0.1f ) {
                dropCount -= board.NodeSize();
                dropPath.Insert(0, (dropPath[0] + new Vector3(0, board.NodeSize(), node.itemPosition.z)));
            }
            // The tween time scales with the path length, the prepended points included, divided
            // by the node size, so longer falls take proportionally longer at dropTime per unit.
            float fullDistance = (dropPath.Count / board.NodeSize());
            if ( fullDistance < 0 ) {
                transform.position = dropPath[dropPath.Count - 1];
                dropPath.Clear();
                board.droppingItems--;
                dropping = false;
            } else {
                Debug.LogFormat("Drop Path {0}, {1}", name, dropPath.Count);
                // iTween calls `OnStartDrop` and `OnCompleteDrop` by name on this object. Linear
                // easing keeps the speed even along the path.
                iTween.MoveTo(gameObject, iTween.Hash(
                "path", dropPath.ToArray(),
                "movetopath", false,
                "onstart", "OnStartDrop",
                "oncomplete", "OnCompleteDrop",
                "easetype", iTween.EaseType.linear,
                "time", Configure.Instance.dropTime * fullDistance));
            }
        } else if ( Mathf.Abs(transform.position.x - node.itemPosition.x) > 0.1f ||
                    Mathf.Abs(transform.position.y - node.itemPosition.y) > 0.1f ) {
            board.droppingItems++;
            // Only the vertical gap sets the duration. A purely horizontal offset gives zero and
            // an instant move.
            float fullDistance = Mathf.Abs(transform.position.y - node.itemPosition.y) / board.NodeSize();
            if ( fullDistance < 0 ) {
                dropPath.Clear();
                board.droppingItems--;
                dropping = false;
            } else {
                AnimationCurve curve = GemAnimCurves.Instance.dropCurve;
                // Shorter falls use different curves: 1.5 nodes or less uses `dropCurve3`, up to
                // 3.5 uses `dropCurve2`, and anything longer uses `dropCurve`. For example, a fall
                // of 2 nodes takes `2 × dropTime` on `dropCurve2`.
                if ( fullDistance <= 1.5f ) {
                    curve = GemAnimCurves.Instance.dropCurve3;
                } else if ( fullDistance <= 3.5f ) {
                    curve = GemAnimCurves.Instance.dropCurve2;
                }
                // An earlier drop tween is cancelled so that two moves cannot pull against each
                // other.
                if ( LeanTween.isTweening(_tweenDropPos) ) {
                    LeanTween.cancel(_tweenDropPos);
                }
                _tweenDropPos = LeanTween.move(gameObject, node.itemPosition, Configure.Instance.dropTime * fullDistance)
                    .setEase(curve)
                    .setOnComplete(() => {
                        _tweenDropPos = 0;
                        OnCompleteDrop();
                    })
                    .id;
            }
        } else {
            // Already within 0.1 of the slot: no counter is touched and no callback runs.
            dropping = false;
        }
    }

    /// <summary>
    /// Runs only while a drop is active, so a piece released mid-fall ignores it.
    /// </summary>
    public void OnCompleteDrop ()
    {
        if ( dropping ) {
            PlayDrop();
            AudioManager.Instance.DropAudio();
            // A final position more than about 0.32 units off (squared distance 0.1) is snapped to
            // the slot and logged.
            if ( (transform.position - node.itemPosition).sqrMagnitude > 0.1f ) {
                transform.position = node.itemPosition;
                Debug.LogWarningFormat("OnCompleteDrop Pos Error item={0}", name);
            }
            dropPath.Clear();
            board.droppingItems--;
            dropping = false;
            lastDropTime = Time.timeSinceLevelLoad;
            // A boulder that lands in a node with no bottom neighbour is destroyed, and a recovery
            // match pass follows.
            if ( type == ITEM_TYPE.OBSTACLE_BOULDER && node.BottomNeighbor() == null ) {
                // destroy this obstacle to avoid blocking row path
                DestroyItem(false, false);
                FindMatches(false);
            }
        }
    }

    /// <summary>
    /// Enables the Animator on demand, since `Awake` leaves it off.
    /// </summary>
    public void PlayDrop ()
    {
        if ( _animator != null ) {
            _animator.enabled = true;
            _animator.SetTrigger("Drop");
        }
    }

    public void PlayHide ()
    {
        gameObject.SetActive(false);
        if ( _counter != null ) {
            _counter.ShowFxObj(false);
        }
    }

    public void PlayBounce ()
    {
        // Bounces only if this piece is still the node's item, reactivating it if it was hidden by
        // `PlayHide`.
        if ( node == null || node.item != this ) {
            return;
        }
        if ( !gameObject.activeInHierarchy ) {
            gameObject.SetActive(true);
        }
        if ( _animator != null ) {
            _animator.enabled = true;
            _animator.SetTrigger("Bounce");
        }
        if ( _counter != null ) {
            _counter.ShowFxObj(true);
        }
    }

    /// <summary>
    /// CounterZero is heard by every zapped piece, so each one filters by its own `itemNo`.
    /// </summary>
    void OnCounterZero (int no)
    {
        if ( no != itemNo ) {
            return;
        }
        node.ChangeNormalGemColor(color, 0, false);
        // After `Destroy` takes effect at the end of the frame, Unity's null check makes
        // `_counter` compare equal to null. `ReleaseItem` then skips the counter branch and does
        // not unsubscribe a second time.
        Destroy(_counter.gameObject);
        FindMatches(false);
        // The listener is removed once this piece's countdown has fired.
        UnityEventManager.StopListeningIntEvent("CounterZero", OnCounterZero);
    }
}
