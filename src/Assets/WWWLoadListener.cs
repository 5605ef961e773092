/*
 * Callback wrapper for file loads that return the file's contents. WWWFileMgr.OnLoadFinish invokes
 * it with the requested name, the file's bytes and the load status.
 */
namespace Assets
{
    public class WWWLoadListener : LoadListener
    {

        public WWWLoadListener(object target, string methodName)
            : base(target, methodName)
        {
        }

        public WWWLoadListener(object target, System.Reflection.MethodInfo method)
            : base(target, method)
        {
        }

        /// <summary>
        /// Accepts only methods shaped (string, byte[], int), the order in which OnLoadFinish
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
            if(infoList[0].ParameterType != typeof(string))
            {
                LogParamError();
                return false;
            }

            if(infoList[1].ParameterType!=typeof(byte[]))
            {
                LogParamError();
                return false;
            }
            if(infoList[2].ParameterType != typeof(int))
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
