/*
 * Third-person character control over Netcode: only the owner reads input each frame, applies
 * gravity and a camera-relative movement direction, and sends the displacement and facing angle
 * through ServerRpcs. The server moves and rotates the CharacterController, then reports its
 * grounded state to clients with a ClientRpc, which the owner's next gravity step reads. The
 * owner's Cinemachine camera gets priority 100 so it takes over the view.
 */
using Cinemachine;
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerScript : NetworkBehaviour
{
    [SerializeField] private CinemachineFreeLook myCamera;
    public float gravity= -15f;
    public float verticalVelocity;
    private Transform cam;
    private float speed;
    private float horizontal;
    private float vertical;
    private float walkValue;//for animations
    private float walkBlend;//for animations
    private bool isGrounded=false;
    private CharacterController player;
    private float characterSpeed=6f;
    private float camY;
    private float targetangle;
    private float turnSmoothVelocity;
    private float turnSmoothness=0.1f;
    private Vector3 moveDir;
    private Vector3 directionNotPressed;
    private float eulerangle;

    void OnEnable()
    {
        cam=GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Transform>();
    }
    void Start()
    {
        if(IsOwner) {
            //work arround just so i dont have to change the camera name of the prefab
            myCamera.Priority=100;
            // Seeds the smoothed yaw from the spawn rotation so the first turn starts from the
            // current facing.
            eulerangle = transform.eulerAngles.y;
        }
        player=GetComponent<CharacterController>();
    }
    void Update()
    {
        
        
        if(!IsOwner) return;

        
        HandleGravity();
        GroundCheck();
        Move();
    }
    private void RotateDirection(Vector3 direction,float camY){
        // Input angle plus camera yaw: forward input (0,0,1) with the camera at 90 gives 0+90 = 90
        // degrees.
        targetangle=Mathf.Atan2(direction.x,direction.z)*Mathf.Rad2Deg+camY;
         float euler = Mathf.SmoothDampAngle(eulerangle, targetangle, ref turnSmoothVelocity, turnSmoothness);
        eulerangle = euler;
        RotateServerRpc(euler);
        moveDir=Quaternion.Euler(0,euler,0)*Vector3.forward;        
    }
    [ServerRpc]
    private void RotateServerRpc(float angle){
        transform.rotation=Quaternion.Euler(0,angle,0);
    }

    private void HandleGravity(){
        
        // When grounded and falling, speed resets to a small downward value so it doesn't build up
        // while standing.
        if(isGrounded&&verticalVelocity<0){
            verticalVelocity=-0.1f;
        }
        verticalVelocity+=gravity*Time.deltaTime;
        // The value is already scaled by deltaTime, so the server moves by this frame's vertical
        // distance.
        JumpAndGravityServerRPC(new Vector3(0f,verticalVelocity,0f)*Time.deltaTime);
        
    }
    [ServerRpc]
    private void JumpAndGravityServerRPC(Vector3 verticalVelocity){
        player.Move(verticalVelocity);
        GroundedClientRpc(player.isGrounded);
    }
    [ClientRpc]
    private void GroundedClientRpc(bool grounded){
        isGrounded=grounded;
    }
    private void GroundCheck(){
         if(IsServer) isGrounded=player.isGrounded;
    }
    private void Move(){
        horizontal = Input.GetAxisRaw("Horizontal");
        vertical = Input.GetAxisRaw("Vertical");
        Vector3 direction=new Vector3(horizontal,0,vertical).normalized;
       
        if(direction.magnitude>0.1f){
            walkValue=1f;
             camY = cam.eulerAngles.y;
             RotateDirection(direction,camY);
             directionNotPressed=direction;
            speed=characterSpeed;
         MoveServerRPC(moveDir*speed*Time.deltaTime,speed);
        }
        else{
            walkValue=0f;
        // With no input, smoothing continues toward the last pressed direction and camera yaw, so
        // an unfinished turn completes.
        RotateDirection(directionNotPressed,camY);
        speed=0;
        }
        if(walkBlend!=walkValue){
            // Each frame closes 10×deltaTime of the gap, snapping within 0.01 of 0 or 1 so the
            // blend settles.
            walkBlend=Mathf.Lerp(walkBlend,walkValue,Time.deltaTime*10);
            if(walkBlend<0.01f){
                walkBlend=0;
            }
            if(walkBlend>0.99f){
                walkBlend=1;
            }
        }
        
    }
    [ServerRpc]
    private void MoveServerRPC(Vector3 moveDir,float speed){
        player.Move(moveDir);
    }
}
