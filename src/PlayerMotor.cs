/*
 * Stores movement, yaw and climb targets from callers and applies them to the Rigidbody in
 * FixedUpdate. Stored values persist until replaced, so they act on every physics step; a nonzero
 * Climb target makes the body kinematic.
 */
using UnityEngine;
[RequireComponent(typeof(Rigidbody))]
public class PlayerMotor : MonoBehaviour {
   private Rigidbody rb;
   private bool freezView;
   private Vector3 velocity = Vector3.zero;
   private Vector3 rotation = Vector3.zero;
   private Vector3 climb = Vector3.zero;
   void Awake(){
      rb = GetComponent<Rigidbody>();
   }
   public void Move(Vector3 _velocity){
      velocity = _velocity;
   }

      /// <summary>
      /// Per-step yaw increment in degrees, reapplied on every physics step.
      /// </summary>
      public void Rotate(float _rotationY){
      rotation = new Vector3(0,_rotationY,0);
   }

public void Jump(float _jumpForce){
      rb.AddForce(Vector3.up * _jumpForce, ForceMode.Impulse);
}
      public void IsKinematic(bool val){
      rb.isKinematic = val;
   }
   void FixedUpdate(){
      PerformMovement();
      PerformRotate();
      PerformClimb();
   }
   void PerformClimb()
   {
      if (climb!= Vector3.zero)
      {
       
            // Moves a fixed fraction of the remaining distance each step; with a 0.02 s step that
            // is 10 percent, so the target is approached, not reached exactly.
            transform.position = Vector3.Lerp(transform.position, climb, 5 * Time.fixedDeltaTime);

      }
   }
   void PerformMovement(){
      if (velocity != Vector3.zero)
      {
         rb.MovePosition(rb.position + velocity * Time.fixedDeltaTime );
      }
   }
   void PerformRotate(){
         rb.MoveRotation(rb.rotation * Quaternion.Euler(rotation));
   }
   public void PositionReset(Vector3 pos)
   {
      // Leaves the body non-kinematic afterwards, whatever state it had before.
      rb.isKinematic = true;
      transform.position = pos;
      rb.isKinematic = false;
   }
     public void Climb(Vector3 pos)
   {
      if (pos.Equals(Vector3.zero))
      {
         rb.isKinematic = false;
      }
      else
      {
         rb.isKinematic = true;
      }
      climb = pos;
   }
}
