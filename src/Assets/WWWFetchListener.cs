/*
 * Callback wrapper for fetches that return a file path rather than the file's contents.
 * WWWFileMgr.OnFetchFinish invokes it with the requested name, the downloaded file's path and the
 * load status.
 */
namespace Assets
{
    public class WWWFetchListener : LoadListener
    {

        public WWWFetchListener(object target, string methodName)
            : base(target, methodName)
        {
        }

        public WWWFetchListener(object target, System.Reflection.MethodInfo method)
            : base(target, method)
        {
        }

        /// <summary>
        /// Accepts only methods shaped (string, string, int), the order in which OnFetchFinish
        /// passes its arguments. Any mismatch returns false before the base class checks run.
        /// </summary>
        protected override bool CheckParam(System.Reflection.MethodInfo info)
        {
            System.Reflection.ParameterInfo[] infoList = info.GetParameters();
            if (infoList == null || infoList.Length != 3)
            {
                LogParamError();
                return false;
            }
            if (infoList[0].ParameterType != typeof(string))
            {
                LogParamError();
                return false;
            }
            if (infoList[1].ParameterType != typeof(string))
            {
                LogParamError();
                return false;
            }
            if (infoList[2].ParameterType != typeof(int))
            {
                LogParamError();
                return false;
            }
            return base.CheckParam(info);
        }

        private void LogParamError()
        {
        }
    }
}
