using UnityEngine;

public class TestPool : MonoBehaviour 
{
	public string gameObjectToInstantiateID1;
	public string gameObjectToInstantiateID2;
	
	private void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// on crée le plan "horizontal" à l'altitude 0
		    Plane plane = new Plane(Vector3.up, Vector3.zero);
		
		    float point = 0;
		    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		    // on cherche l'intersection du rayon avec ce plan
		    if(plane.Raycast(ray, out point))
		    {
		        // point is the distance along the ray; Raycast is false when the ray is parallel
		        // or the plane is behind it, so nothing spawns.
		        Vector3 position = ray.origin+ray.direction*point;
		        
		        // Pool entries are looked up by string ID; the left button uses the first ID.
		        GameObject newGoSphere = GameObjectPoolManager.manager.CreateNewInstanceOf(gameObjectToInstantiateID1);
		        newGoSphere.transform.localPosition = position;
		    }	
		}
		
		if(Input.GetMouseButtonDown(1))
		{
			// on crée le plan "horizontal" à l'altitude 0
		    Plane plane = new Plane(Vector3.up, Vector3.zero);
		
		    float point = 0;
		    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		    // on cherche l'intersection du rayon avec ce plan
		    if(plane.Raycast(ray, out point))
		    {
		        Vector3 position = ray.origin+ray.direction*point;
		        
		        // The right button spawns the second ID at the same ground point.
		        GameObject newGoSphere = GameObjectPoolManager.manager.CreateNewInstanceOf(gameObjectToInstantiateID2);
		        newGoSphere.transform.localPosition = position;
		    }	
		}
	}
}
