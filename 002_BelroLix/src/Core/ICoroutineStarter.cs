/*
 * Contract for handing an IEnumerator routine to something that runs it.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelroLix.Core {

    public interface ICoroutineStarter {
        void ExecuteCoroutine(IEnumerator routine);
    }

}
