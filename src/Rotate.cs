/*
 * Turns this object every frame about one chosen axis, with speed in degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rotate : MonoBehaviour
{
    public float speed;
    public Axis axis;
    public bool worldSpace = false;
    public enum Axis { x, y, z };
    // Update is called once per frame
    void Update()
    {
        if (worldSpace){
            switch (axis)
            {
                // The angle is speed times frame time; e.g. speed 90 at 60 frames per second turns
                // 1.5 degrees each frame, a quarter turn each second.
                case Axis.x: this.transform.Rotate(Vector3.right * speed * Time.deltaTime, Space.World); break;
                case Axis.y: this.transform.Rotate(Vector3.up * speed * Time.deltaTime, Space.World); break;
                case Axis.z: this.transform.Rotate(Vector3.forward * speed * Time.deltaTime, Space.World); break;
            }
        }
        else{
			switch (axis) 
			{ 
				// In local mode the angle vector is built from the object's current right, up or
				// forward direction, but it is still applied in world space.
				case Axis.x: this.transform.Rotate(this.transform.right * speed * Time.deltaTime, Space.World); break; 
				case Axis.y: this.transform.Rotate(this.transform.up * speed * Time.deltaTime, Space.World); break; 
				case Axis.z: this.transform.Rotate(this.transform.forward * speed * Time.deltaTime, Space.World); break; 
			}
        }
    }
}
