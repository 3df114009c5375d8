/*
 * Keeps a fixed set of copies of one prefab, created inactive by CreatePool, which must run before
 * GetObject. GetObject activates and returns the first inactive copy. A destroyed slot is refilled
 * with a new copy.
 */
using UnityEngine;
public class Pool : MonoBehaviour
{
    private GameObject[] ObjectPool;
    private GameObject ObjectToPool;
    public void CreatePool(GameObject ObjectToPool, int numberOfObjects)
    {
        // Calling CreatePool again replaces the array. The earlier copies are not destroyed here.
        ObjectPool = new GameObject[numberOfObjects];
        this.ObjectToPool = ObjectToPool;
        for (int i = 0; i < ObjectPool.Length; i++)
        {
            ObjectPool[i] = Instantiate(ObjectToPool);
            ObjectPool[i].SetActive(false);
        }
    }
    public GameObject GetObject()
    {
        for (int i = 0; i < ObjectPool.Length; i++)
        {
            // A destroyed object compares as false. Its slot gets a fresh copy, which is returned
            // active.
            if (ObjectPool[i])
            {
                if (!ObjectPool[i].activeSelf)
                {
                    ObjectPool[i].SetActive(true);
                    return ObjectPool[i];
                }
            }
            else
            {
                ObjectPool[i] = Instantiate(ObjectToPool);
                ObjectPool[i].SetActive(true);
                return ObjectPool[i];
            }
        }
        // When every copy is active, the pool does not grow and the caller gets null.
        return null;
    }
}
