using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Name : SwapTransaction
/// Desc : support rollback (canel) swap, check if item swap is complete
///        
/// furthermore, support multiple transactions
/// 
/// </summary>

public class SwapTransaction
{
    /// User Swap
    public Node     nodeFrom;
    public Node     nodeTo;
    public Item     itemFrom;
    public Item     itemTo;

    /// Opponent swap
    public ANode    oppNodeFrom;
    public ANode    oppNodeTo;
    public AItem    oppItemFrom;
    public AItem    oppItemTo;

    private bool _isOpponent = false;
    private static List<SwapTransaction> _transactions = new List<SwapTransaction>();

    /// <summary>
    /// create swap transaction between items
    /// </summary>
    public SwapTransaction(Node nodeA, Node nodeB, Item itemA, Item itemB)
    {
        nodeFrom = nodeA;
        nodeTo = nodeB;
        itemFrom = itemA;
        itemTo = itemB;

        itemFrom.swapTrx = this;
        itemTo.swapTrx = this;
    }

    /// <summary>
    /// Builds the opponent-board variant; _isOpponent picks which set of fields CompleteSwap and
    /// CancelSwap use.
    /// </summary>
    public SwapTransaction(ANode nodeA, ANode nodeB, AItem itemA, AItem itemB)
    {
        oppNodeFrom = nodeA;
        oppNodeTo = nodeB;
        oppItemFrom = itemA;
        oppItemTo = itemB;

        oppItemFrom.swapTrx = this;
        oppItemTo.swapTrx = this;

        _isOpponent = true;
    }


    /// <summary>
    /// Add single transaction
    /// </summary>
    public static SwapTransaction Add(Node nodeA, Node nodeB, Item itemA, Item itemB)
    {
        SwapTransaction transaction = new SwapTransaction(nodeA, nodeB, itemA, itemB);
        _transactions.Add(transaction);

        return transaction;
    }

    /// <summary>
    /// Opponent
    /// </summary>
    public static SwapTransaction Add(ANode nodeA, ANode nodeB, AItem itemA, AItem itemB)
    {
        SwapTransaction transaction = new SwapTransaction(nodeA, nodeB, itemA, itemB);
        _transactions.Add(transaction);

        return transaction;
    }

    /// <summary>
    /// Commit swap transaction
    /// </summary>
    public static void Commit(SwapTransaction t)
    {
        if (t == null)
            return;

        // Commit or Rollback on a transaction already finished, or never added, does nothing, so
        // neither can run twice.
        if (_transactions.Remove(t))
        {
            t.CompleteSwap();
        }
    }

    /// <summary>
    /// Rollback swap transaction
    /// </summary>
    public static void Rollback(SwapTransaction t)
    {
        if (t == null)
            return;

        if (_transactions.Remove(t))
        {
            t.CancelSwap();
        }
    }

    private void CompleteSwap()
    {
        if (_isOpponent)
        {
            // reset current nodes (set opposite items)
            oppNodeFrom.item = oppItemTo;
            oppNodeTo.item = oppItemFrom;

            // change Item's node info
            oppItemFrom.SetNode(oppNodeTo);
            oppItemTo.SetNode(oppNodeFrom);

            // no need to set position (already did during swap action)
            oppItemFrom.ResetSwap();
            oppItemTo.ResetSwap();
        }
        else
        {
            // reset current nodes (set opposite items)
            nodeFrom.item = itemTo;
            nodeTo.item = itemFrom;

            // change Item's node info
            itemFrom.SetNode(nodeTo);
            itemTo.SetNode(nodeFrom);

            // no need to set position (already did during swap action)

            itemFrom.ResetSwap();
            itemTo.ResetSwap();

            // Only the player's own swaps use up a move in turn-limited play, and the count never
            // goes below zero.
            if (ZenbeVik.LimitType == LIMIT_TYPE.TURN && ZenbeVik.MovesLeft > 0)
            {
                ZenbeVik.MovesLeft--;
                UIController.Instance.UpdateMoves();
            }
        }
    }

    private void CancelSwap()
    {
        if (_isOpponent)
        {
            // Each item is restored only if it already moved under the other node's transform, so
            // a swap stopped partway restores just the side that moved.
            if (oppItemFrom.transform.parent == oppNodeTo.transform)
            {
                // reset current nodes
                oppNodeFrom.item = oppItemFrom;

                // change Item nodes info
                oppItemFrom.node = oppNodeFrom;

                // set origin position
                oppItemFrom.transform.SetParent(oppNodeFrom.transform);
            }

            if (oppItemTo.transform.parent == oppNodeFrom.transform)
            {
                // reset current nodes
                oppNodeTo.item = oppItemTo;

                // change Item nodes info
                oppItemTo.node = oppNodeTo;

                // set origin position
                oppItemTo.transform.SetParent(oppNodeTo.transform);
            }

            oppItemFrom.ResetSwap();
            oppItemTo.ResetSwap();
        }
        else
        {
            if (itemFrom.transform.parent == nodeTo.transform)
            {
                // reset current nodes
                nodeFrom.item = itemFrom;

                // change Item nodes info
                itemFrom.SetNode(nodeFrom);
            }

            if (itemTo.transform.parent == nodeFrom.transform)
            {
                // reset current nodes
                nodeTo.item = itemTo;

                // change Item nodes info
                itemTo.SetNode(nodeTo);
            }
            
            itemFrom.ResetSwap();
            itemTo.ResetSwap();
        }
    }

}
