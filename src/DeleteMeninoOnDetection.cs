/*
 * Destroys any object entering this trigger that carries a Menino component.
 */
using UnityEngine;

public class DeleteMeninoOnDetection : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
	{
        if(other.TryGetComponent(out Menino menino))
		{
            Destroy(other.gameObject);
		}
	}
}
