/*
 * Connection type for encounter tree nodes, adding nothing to its base.
 */
using UnityEngine;
using NodeCanvas.Framework;


public class ETConnection : Connection
{
    public ETConnection()
    {
    }
}
