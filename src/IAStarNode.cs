/*
 * Graph node contract for A* search: a node lists its neighbours and the cost of moving to one.
 */
using System.Collections.Generic;

public interface IAStarNode
{
    IEnumerable<IAStarNode> GetConnectedNodes();

    float CalculateMoveCost(IAStarNode node);
}
