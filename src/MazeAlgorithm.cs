namespace DefaultNamespace
{
    public enum MazeAlgorithm
    {
        BinaryTree,
        Sidewinder
    }
}
