/*
 * On Awake, calls ObjectPooler.CallAllPooledObjects with true.
 */
using UnityEngine;
using GarnoNo;

public class ObjectPoolerCleaner : MonoBehaviour
{
	private void Awake ()
    {
        ObjectPooler.CallAllPooledObjects(true);
    }
}
