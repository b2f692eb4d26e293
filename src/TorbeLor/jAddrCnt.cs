using UnityEngine.ResourceManagement.AsyncOperations;

namespace TorbeLor
{
    /// <summary>
    /// The game's use counter of one addressable asset load: the load handle, the number of users and whether it is still loading.
    /// </summary>
    public class jAddrCnt<T>
    {
        public AsyncOperationHandle<T> handle;
        public int loadCnt;
        public bool isLoading;
    }
}
