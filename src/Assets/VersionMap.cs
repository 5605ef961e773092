/*
 * Version lookup that reports version 1 for every file and never reports a file as being on the
 * server.
 */
namespace Assets
{
    public class VersionMap
    {
        public VersionMap()
        {
        }

        public int GetFileVer(string name)
        {
            return 1;
        }

        public bool IsOnServer(string name)
        {
            return false;
        }
    }
}
