using System.Reflection;
using UnityEngine;

namespace Assets
{
    /// <summary>
    /// A callback named by target and method, checked once against the parameters its subclass
    /// expects. A listener whose method is missing or does not fit is kept but calls nothing.
    /// </summary>
    public class LoadListener
    {
        private readonly object target;
        private readonly MethodInfo method;

        public LoadListener(object target, string methodName)
            : this(target, target == null ? null : target.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
        }

        public LoadListener(object target, MethodInfo method)
        {
            this.target = target;
            if (method != null && CheckParam(method))
            {
                this.method = method;
            }
            else
            {
                Debug.LogErrorFormat("invalid load listener: {0}.{1}", target, method == null ? "(none)" : method.Name);
            }
        }

        /// <summary>
        /// Subclasses check the parameter list; the base accepts any method returning nothing.
        /// </summary>
        protected virtual bool CheckParam(MethodInfo info)
        {
            return info.ReturnType == typeof(void);
        }

        public void Invoke(params object[] args)
        {
            if (method == null)
            {
                return;
            }
            method.Invoke(method.IsStatic ? null : target, args);
        }

        public override bool Equals(object obj)
        {
            LoadListener other = obj as LoadListener;
            return other != null && Equals(other.target, target) && Equals(other.method, method);
        }

        public override int GetHashCode()
        {
            return (target == null ? 0 : target.GetHashCode()) ^ (method == null ? 0 : method.GetHashCode());
        }
    }
}
