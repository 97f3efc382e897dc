using UnityEngine;

namespace GarnoNo.Popup
{
	public class PopupLoading : PopupBase
	{

		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}
	}
}
