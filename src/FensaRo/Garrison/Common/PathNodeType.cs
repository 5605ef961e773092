namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Place of a node on its path: the first node, a node in between, or the last one.
    /// </summary>
    public enum PathNodeType
    {
        StartPoint,
        Normal,
        EndPoint
    }
}
