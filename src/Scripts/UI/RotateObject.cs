/*
 * Spins the object rotateSpeed degrees per second about Z each physics step, with RIGHT using the
 * negative axis.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
  public float rotateSpeed = 100f;
  public RotateType rotateType = RotateType.RIGHT;

  void FixedUpdate()
  {
    if (rotateType == RotateType.RIGHT)
    {
      transform.Rotate(Vector3.back * Time.fixedDeltaTime * rotateSpeed);
    }
    else
    {
      transform.Rotate(Vector3.forward * Time.fixedDeltaTime * rotateSpeed);
    }
  }
}
