/*
 * Registry of controllers keyed by name, through which controllers reach one another;
 * AddController stores a controller and points its Controllers property back at this registry.
 */
using System.Collections.Generic;

namespace proxy2
{
    /// <summary>
    /// アプリケーションコントローラ
    /// </summary>
    public sealed class AppController : Dictionary<string, AbstractController>
    {
        public AppController()
        {
        }

        public void AddController(string key, AbstractController controller )
        {
            controller.Controllers = this;
            // The indexer replaces any controller already under the same key instead of throwing.
            this[key] = controller;
        }

        /// <summary>
        /// コントローラを名前で検索し、存在しなければnullを返す
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public AbstractController GetController(string name)
        {
            // Unlike the indexer, a missing name gives null here, so callers must check the
            // result.
            if (ContainsKey(name))
            {
                return this[name];
            }
            else
            {
                return null;
            }
        }
    }
}
