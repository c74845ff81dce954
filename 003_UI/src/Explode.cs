using UnityEngine;

public class Explode : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
	{

        // Button 1 is the right mouse button. The trigger is set on every frame the button is held
        // down, not just once per click.
        if (Input.GetMouseButton(1))
        {            
            // This looks up the Animator on every call and throws if the object has none.
            GetComponent<Animator>().SetTrigger("OnExplode");
        }
	}
}
