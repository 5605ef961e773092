namespace Assets
{
    /// <summary>
    /// Outcome of ResLoader.LoadRes: the local path of the file and status (0 ok, below 0 failed).
    /// </summary>
    public class ResLoadStatus
    {
        public string res_path;
        public int status;
    }
}
