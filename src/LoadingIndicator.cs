using UnityEngine;

public class LoadingIndicator : GarnoNo.RGMonoBehaviour
{

	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        image.transform.Rotate(Vector3.forward * -600f * Time.deltaTime);
	}
}
