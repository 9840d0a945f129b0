/*
 * Lets the player build and demolish a grid of blocks aimed at from the screen centre, with
 * drag-box placement and removal, a 15-step undo ring, and map save/load to a local file or the
 * GameJolt data store. Each block lives in a slot shared by three parallel arrays (object,
 * material index, shape index), which Start sizes from the block limit and every later method
 * depends on. enablePhysics turns the built scene into a simulation with rigidbodies, colliders,
 * masses and fixed joints, then sets isPhysx. From then on Update throws projectiles and runs slow
 * motion instead of editing. clearMap returns everything to edit mode, and both loaders call it
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameJolt.API;


public class Instantiation : MonoBehaviour {
	/// <summary>
	/// Indexed by objectToSpawnSelected; keys 1 to 5 select indices 0 to 4, so at least five
	/// prefabs are expected.
	/// </summary>
	public GameObject[] objectsToSpawnArray;
	public  int objectToSpawnSelected = 0;
	public Material[] materialToSpawnArray = new Material[6];
	public int materialToSpawnSelected = 0;
	
	public  Vector3 position;
	public GameObject Marker;
	public GameObject ObjectThrow;
	public GameObject bombThrow;

	public int rot_offset = 0;
	public bool isPhysx;
	private Rigidbody rigBody;
	/// <summary>
	/// Block limit taken from the settings object in Start; it fixes the length of the three slot
	/// arrays.
	/// </summary>
	public int maxCounter;
	/// <summary>
	/// Slot i of block_array, material_array and shape_array describes the same block; a null entry
	/// marks a free slot.
	/// </summary>
	private GameObject[] block_array;
	private int[] material_array;
	private int[] shape_array;
	/// <summary>
	/// Slot chosen for the most recent placement, found as the first null entry.
	/// </summary>
	public int empty_spot = 0;
	/// <summary>
	/// Number of live blocks; compared with maxCounter before each placement and used to size the
	/// save buffer.
	/// </summary>
	public int get_count;
	/// <summary>
	/// Blocks changed by the current drag, compared with 500 and reset to zero when the drag ends.
	/// </summary>
	private int drag_count = 0;
	/// <summary>
	/// Length of the rays enablePhysics casts to find neighbouring blocks to join.
	/// </summary>
	public float joint_distance = 0.55f;
	
	/// <summary>
	/// undo_counter[s] holds how many entries of undo_array step s are valid.
	/// </summary>
	public int[] undo_counter = new int[15];	
	/// <summary>
	/// Indexed [step, entry, field]. Field 0 is 0 for a placement or 1 for a removal and field 1 is
	/// the slot. Removals also store shape, x, y, z, rotation about y and material in fields 2 to
	/// 7.
	/// </summary>
	private int[,,] undo_array = new int[15,500,8];
	/// <summary>
	/// Step the next drag writes into; it wraps from 14 back to 0, so the oldest step is
	/// overwritten.
	/// </summary>
	public int undo_index = 0;
	/// <summary>
	/// Entries written so far into the current step.
	/// </summary>
	public int index = 0;
	private string[] loadSave;
	private string[] split;
	public bool mapChangesSaved = false;
	
	private Vector3 hitPosStart, hitPosEnd, genStart, genEnd, camPos = new Vector3 (0f, 0f, 0f);
	private bool checkHit;
	public AudioSource effect;
	
	public bool getPaused = false;
	public GameMenu pause;

	public GameObject SettingsTransfer;
	public bool experimentalPhysics;
	private bool slowMotion;
	
	/// <summary>
	/// Must run before any editing or loading, because it creates the slot arrays.
	/// </summary>
	void Start(){
		
		SettingsTransfer = GameObject.FindGameObjectWithTag("SettingsTransfer");
		maxCounter = SettingsTransfer.GetComponent<SettingsTransfer>().settings.block_limit;
		experimentalPhysics = SettingsTransfer.GetComponent<SettingsTransfer>().settings.experimental_physics;
		slowMotion = false;
		if(experimentalPhysics){
			
			// Experimental physics uses 2 solver iterations and normal physics 7; Update and
			// clearMap set the same values again.
			Physics.defaultSolverIterations = 2;
			
		}else{
			
			Physics.defaultSolverIterations = 7;
		}
		
		// The arrays are created once, so a later change to the block limit has no effect until
		// the component starts again.
		block_array = new GameObject[maxCounter];
		shape_array = new int[maxCounter];
		material_array = new int[maxCounter];
	}

	void Update () {
		camPos = transform.position;
		RaycastHit hit;
		// Ray through the screen centre, reaching 250 units.
		Ray ray = Camera.main.ViewportPointToRay (new Vector3(0.5f,0.5f,0));
		if (Physics.Raycast(ray,out hit,250)) {
			
			// Hits on objects positioned at y -25 or lower count as no hit, which also blocks both
			// drag actions.
			if (hit.transform.position.y > -25) {
				checkHit = true;
				// For a mostly sideways or downward face, the point is pushed 0.75 along the
				// normal before rounding so the neighbouring cell is chosen. For example, x = 3.5
				// with normal (1,0,0) gives 4.25, which rounds to 4.
				if(hit.normal.y<0.1f){
	
					position = new Vector3 (Mathf.Round (hit.point.x + hit.normal.x * 0.75f), Mathf.Round (hit.point.y), Mathf.Round (hit.point.z + hit.normal.z * 0.75f));
				}
				else{
					position = new Vector3 (Mathf.Round (hit.point.x), Mathf.Round (hit.point.y), Mathf.Round (hit.point.z));
				}
				Marker.transform.position = position;
			} else {
				checkHit = false;
				// With nothing aimed at, the marker is parked at the origin.
				Marker.transform.position = new Vector3 (0f, 0f, 0f);
			}
		} else {
			checkHit = false;
			Marker.transform.position = new Vector3 (0f, 0f, 0f);
		}
		// Edit mode until enablePhysics sets isPhysx; physics mode is handled in the else branch.
		if (!isPhysx) {
			// Create Box on Right Click
			if (Input.GetMouseButtonDown(1)&&checkHit&&!getPaused) {
				// Right-button press stores one corner; the release below stores the other and
				// fills the box between them.
				hitPosStart = Marker.transform.position;
			}

			if (Input.GetMouseButtonUp(1)&&checkHit&&!getPaused) {
				hitPosEnd = Marker.transform.position;
				// Per-axis min and max let the drag start from any corner. Start (5,0,2) and end
				// (3,1,4) give genStart (3,0,2) and genEnd (5,1,4), which is 3 by 2 by 3 = 18
				// cells.
				genStart = new Vector3 (0, 0, 0);
				genEnd = new Vector3 (0, 0, 0);
				genStart = genStart + new Vector3 (Mathf.Min (hitPosStart.x, hitPosEnd.x), 0f, 0f);
				genEnd = genEnd + new Vector3 (Mathf.Max (hitPosStart.x, hitPosEnd.x), 0f, 0f);
				genStart = genStart + new Vector3 (0f, Mathf.Min (hitPosStart.y, hitPosEnd.y), 0f);
				genEnd = genEnd + new Vector3 (0f, Mathf.Max (hitPosStart.y, hitPosEnd.y), 0f);
				genStart = genStart + new Vector3 (0f, 0f, Mathf.Min (hitPosStart.z, hitPosEnd.z));
				genEnd = genEnd + new Vector3 (0f, 0f, Mathf.Max (hitPosStart.z, hitPosEnd.z));
				
				for (float counterX = Mathf.Round (genStart.x); counterX <= Mathf.Round (genEnd.x); counterX++) {
				// drag_count caps one drag at 500 blocks, the size of undo_array's entry
				// dimension, so a larger box stops early instead of overflowing the history.
				if(drag_count >= 500){
					break;
				}
				for (float counterZ = Mathf.Round (genStart.z); counterZ <= Mathf.Round (genEnd.z); counterZ++) {
					if(drag_count >= 500){
						break;
					}
					// The y range uses Floor while x and z use Round.
					for (float counterY = Mathf.Floor (genStart.y); counterY <= Mathf.Floor (genEnd.y); counterY++) {
							if(drag_count >= 500){
							break;
							}
							// Probe from one unit above the cell straight down for one unit; any
							// collider in that span means the cell is taken and it is skipped.
							Ray raytmp = new Ray (new Vector3 (counterX, (counterY + 1f), counterZ), -Vector3.up);
							if (!Physics.Raycast (raytmp, 1f)) {
								// Once the block limit is reached, further cells are skipped
								// without notice.
								if (get_count < maxCounter) {

									// Takes the first free slot, so slots freed by removal or undo
									// are reused.
									for (int i = 0; i <= maxCounter; i++) {
										if (block_array [i] == null) {
											empty_spot = i;
											break;
										}
									}
									block_array [empty_spot] = Instantiate (objectsToSpawnArray [objectToSpawnSelected], new Vector3 (counterX, counterY, counterZ), Quaternion.identity);
									block_array [empty_spot].transform.GetChild (0).GetComponent<MeshRenderer> ().material = materialToSpawnArray [materialToSpawnSelected];
									// The new block takes the marker's current rotation, which the
									// R key changes.
									block_array [empty_spot].transform.GetChild (0).transform.eulerAngles = Marker.transform.eulerAngles;
									material_array [empty_spot] = materialToSpawnSelected;
									shape_array [empty_spot] = objectToSpawnSelected;
									// Placement entries store only the type and slot, because
									// undoing a placement just destroys that slot.
									undo_array [undo_index, index, 0] = 0;
									undo_array [undo_index, index, 1] = empty_spot;
									index++;
									get_count++;
									drag_count++;

								}
							}
						}
					}
				}
				// The map is flagged unsaved only if the drag placed at least one block.
				if(drag_count>0){
					mapChangesSaved = false;
				}
				drag_count = 0;
				// Closes the step with its entry count and moves the ring forward. From step 14 it
				// wraps to 0.
				undo_counter[undo_index] = index;		
				index = 0;
				if(undo_index==(undo_counter.Length-1)){
					undo_index = 0;
				}else{
					undo_index++;
				}
				// The sound plays on every release, even if nothing was placed.
				effect.Play ();
			}
			
			// Delete Box On Left Click
			
			if (Input.GetMouseButtonDown(0)&&checkHit&&!getPaused) {
				// Removal corners use the hit object's parent position, the block root that sits
				// on the grid. hit is the centre-screen raycast from the top of Update.
				hitPosStart = hit.transform.parent.position;
			}
			
			if (Input.GetMouseButtonUp(0)&&checkHit&&!getPaused) {
				hitPosEnd =  hit.transform.parent.position;
				genStart = new Vector3 (0, 0, 0);
				genEnd = new Vector3 (0, 0, 0);
				genStart = genStart + new Vector3 (Mathf.Min (hitPosStart.x, hitPosEnd.x), 0f, 0f);
				genEnd = genEnd + new Vector3 (Mathf.Max (hitPosStart.x, hitPosEnd.x), 0f, 0f);
				genStart = genStart + new Vector3 (0f, Mathf.Min (hitPosStart.y, hitPosEnd.y), 0f);
				genEnd = genEnd + new Vector3 (0f, Mathf.Max (hitPosStart.y, hitPosEnd.y), 0f);
				genStart = genStart + new Vector3 (0f, 0f, Mathf.Min (hitPosStart.z, hitPosEnd.z));
				genEnd = genEnd + new Vector3 (0f, 0f, Mathf.Max (hitPosStart.z, hitPosEnd.z));

				// Clears the count for the step about to be filled, before any entries are
				// written.
				undo_counter[undo_index] = 0;
				for (float counterX = Mathf.Round (genStart.x); counterX <= Mathf.Round (genEnd.x); counterX++) {
					if(drag_count >= 500){
						break;
					}
					for (float counterZ = Mathf.Round (genStart.z); counterZ <= Mathf.Round (genEnd.z); counterZ++) {
						if(drag_count >= 500){
							break;
						}
						for (float counterY = Mathf.Floor (genStart.y); counterY <= Mathf.Floor (genEnd.y); counterY++) {
							if(drag_count >= 500){
								break;
							}
							Ray ray2 = new Ray (new Vector3 (counterX, (counterY + 1f), counterZ), -Vector3.up);
							RaycastHit hitMarker2;
							// Same downward probe, but it needs an actual hit within one unit. The
							// slot is then found by matching the hit's parent to a stored block,
							// so colliders that are not blocks find no slot and are left alone.
							if (Physics.Raycast (ray2, out hitMarker2) && hitMarker2.distance < 1) {
								for (int i = 0; i < maxCounter; i++) {
									if (block_array [i] != null && block_array [i].gameObject == hitMarker2.transform.parent.gameObject) {
										// Removal entries keep everything needed to rebuild the
										// block: shape, position truncated to int, y rotation
										// rounded, and material.
										undo_array [undo_index, index, 0] = 1;
										undo_array [undo_index, index, 1] = i;
										undo_array [undo_index, index, 2] = shape_array [i];
										undo_array [undo_index, index, 3] = (int)block_array [i].transform.position.x;
										undo_array [undo_index, index, 4] = (int)block_array [i].transform.position.y;
										undo_array [undo_index, index, 5] = (int)block_array [i].transform.position.z;
										undo_array [undo_index, index, 6] = Mathf.RoundToInt (block_array [i].transform.GetChild (0).transform.eulerAngles.y);
										undo_array [undo_index, index, 7] = material_array [i];
										Destroy (block_array [i]);
										block_array [i] = null;
										index++;
										get_count--;
										
										drag_count++;
										// A parent matches at most one slot, so the search stops
										// at the first match.
										break;
									}
								}
							}
						}
					}
				}
				if(drag_count>0){
					mapChangesSaved = false;
				}
				drag_count = 0;
				undo_counter[undo_index] = index;
				index = 0;
				if(undo_index==(undo_counter.Length-1)){
					undo_index = 0;
				}else{
					undo_index++;
				}
			}
			
			// Undo Key
			if (Input.GetKeyDown (KeyCode.Z)&&!getPaused) {
				// Steps back to the most recent closed step, wrapping from 0 to 14.
				if(undo_index == 0){
					undo_index = undo_counter.Length-1;
				}else{
					undo_index--;
				}
				
				// Replays the step: placed blocks are destroyed, and removed blocks are rebuilt in
				// their old slot with x rotation fixed at 270.
				for(int i = 0; i < undo_counter[undo_index]; i++ ){
					if(undo_array[undo_index,i,0]==0){
						Destroy (block_array [undo_array [undo_index, i, 1]]);
						block_array [undo_array [undo_index, i, 1]] = null;
						get_count--;
					}else{
						block_array[undo_array[undo_index,i,1]] = Instantiate (objectsToSpawnArray [undo_array[undo_index,i,2]], new Vector3 (undo_array [undo_index, i, 3],undo_array [undo_index, i, 4], undo_array [undo_index, i, 5]), Quaternion.identity);
						block_array[undo_array[undo_index,i,1]].transform.GetChild (0).GetComponent<MeshRenderer> ().material = materialToSpawnArray [undo_array[undo_index,i,7]];
						block_array[undo_array[undo_index,i,1]].transform.GetChild (0).transform.eulerAngles = new Vector3(270,undo_array[undo_index,i,6],0f);
						material_array[undo_array[undo_index,i,1]] = undo_array[undo_index,i,7];
						shape_array[undo_array[undo_index,i,1]] = undo_array[undo_index,i,2];
						get_count++;
					}
				}
				mapChangesSaved = false;
				// The replayed step is zeroed so it does nothing if the ring reaches it again;
				// there is no redo.
				undo_counter[undo_index] = 0;
			}
			// Each number key selects a shape, resets rotation and shows that prefab's shared mesh
			// on the marker as a preview.
			if (Input.GetKeyDown ("1")) {
				rot_offset = 0;
				objectToSpawnSelected = 0;
				Marker.transform.GetChild (0).GetComponent<MeshFilter> ().mesh = objectsToSpawnArray [objectToSpawnSelected].transform.GetChild (0).GetComponent<MeshFilter> ().sharedMesh;
				Marker.transform.eulerAngles = new Vector3 (270, rot_offset, 0);
			}
			if (Input.GetKeyDown ("2")) {
				objectToSpawnSelected = 1;
				rot_offset = 0;
				Marker.transform.GetChild (0).GetComponent<MeshFilter> ().mesh = objectsToSpawnArray [objectToSpawnSelected].transform.GetChild (0).GetComponent<MeshFilter> ().sharedMesh;
				Marker.transform.eulerAngles = new Vector3 (270, rot_offset, 0);
			}
			if (Input.GetKeyDown ("3")) {
				objectToSpawnSelected = 2;
				rot_offset = 0;
				Marker.transform.GetChild (0).GetComponent<MeshFilter> ().mesh = objectsToSpawnArray [objectToSpawnSelected].transform.GetChild (0).GetComponent<MeshFilter> ().sharedMesh;
				Marker.transform.eulerAngles = new Vector3 (270, rot_offset, 0);
			}
			if (Input.GetKeyDown ("4")) {
				objectToSpawnSelected = 3;
				rot_offset = 0;
				Marker.transform.GetChild (0).GetComponent<MeshFilter> ().mesh = objectsToSpawnArray [objectToSpawnSelected].transform.GetChild (0).GetComponent<MeshFilter> ().sharedMesh;
				Marker.transform.eulerAngles = new Vector3 (270, rot_offset, 0);
			}
			if (Input.GetKeyDown ("5")) {
				objectToSpawnSelected = 4;
				rot_offset = 0;
				Marker.transform.GetChild (0).GetComponent<MeshFilter> ().mesh = objectsToSpawnArray [objectToSpawnSelected].transform.GetChild (0).GetComponent<MeshFilter> ().sharedMesh;
				Marker.transform.eulerAngles = new Vector3 (270, rot_offset, 0);
			}
			// Scrolling down moves to the next material and scrolling up to the previous, kept
			// within 0 to Length - 1; with 6 materials the index stays in 0..5.
			if (Input.GetAxis ("Mouse ScrollWheel") != 0) {
				if(materialToSpawnSelected < (materialToSpawnArray.Length-1) && Mathf.Sign(Input.GetAxis ("Mouse ScrollWheel")) == -1){
					materialToSpawnSelected++;
				}
				if(materialToSpawnSelected > 0 && Mathf.Sign(Input.GetAxis ("Mouse ScrollWheel")) == 1){
					materialToSpawnSelected--;
				}
			}
			// Adds 90 degrees per press without wrapping, so the value keeps growing (360, 450,
			// ...). The angle set on the marker is unaffected by this.
			if (Input.GetKeyDown (KeyCode.R)) {
				rot_offset = rot_offset + 90;
				Marker.transform.eulerAngles = new Vector3 (270, rot_offset, 0);
			}
		} else {
			// Physics mode: right click launches ObjectThrow from the camera with a 2000 impulse,
			// left click launches bombThrow with 500.
			if (Input.GetMouseButtonDown (1)&&!getPaused) {
				GameObject throwObj = Instantiate (ObjectThrow, camPos, Quaternion.identity);
				throwObj.GetComponent<Rigidbody> ().AddForce (transform.forward * 2000, ForceMode.Impulse);
			}
			if (Input.GetMouseButtonDown (0)&&!getPaused) {
				GameObject throwObj = Instantiate (bombThrow, camPos, Quaternion.identity);
				throwObj.GetComponent<Rigidbody> ().AddForce (transform.forward * 500, ForceMode.Impulse);
			}
			
			
			// Pause is read here first, so F and the time-scale easing only act while the menu is
			// closed.
			getPaused = pause.isPaused;
			if(!getPaused){
			if(Input.GetKeyDown(KeyCode.F)){
				slowMotion = !slowMotion;
			}
			if(!slowMotion){
				
			// Moves 5% of the remaining gap each frame. From 0.2 the next value is 0.2 + 0.05 ×
			// 0.8 = 0.24. The fixed step scales with it (0.03333 × 0.2 ≈ 0.0067 at full slow
			// motion), so physics steps per real second stay the same.
			Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, 0.05f);
		Time.fixedDeltaTime = 0.03333f * Time.timeScale;
				
				if(experimentalPhysics){
			
			Physics.defaultSolverIterations = 2;
			
		}else{
			
			Physics.defaultSolverIterations = 7;
		}
			}
			else{
				Time.timeScale = Mathf.Lerp(Time.timeScale, 0.2f, 0.05f);
				Time.fixedDeltaTime = 0.03333f * Time.timeScale;
				// Slow motion always uses 2 solver iterations, whatever the physics setting.
				Physics.defaultSolverIterations = 2;
				
			}
			
			}
			
			
		}
		// Read again in both modes, so edit mode's pause checks use the value from the previous
		// frame.
		getPaused = pause.isPaused;
	}
	/// <summary>
	/// Two passes over every slot. The first gives non-cube blocks a convex MeshCollider in place
	/// of their BoxCollider, and gives every block a Rigidbody and a mass. After one frame the
	/// second pass adds joints, and only then is isPhysx set.
	/// </summary>
	public  IEnumerator enablePhysics(){
		// Add colliders to new Shapes
		for (int i =0; i < maxCounter; i++) {
			if (block_array [i] != null) {
				if(block_array [i].name != "shape_1_prefab(Clone)"){
					Destroy (block_array [i].transform.GetChild (0).GetComponent<BoxCollider> ());
					block_array [i].transform.GetChild (0).gameObject.AddComponent<MeshCollider> ();
					block_array [i].transform.GetChild (0).gameObject.GetComponent<MeshCollider>().convex = true;
				    
					}
				block_array [i].transform.GetChild (0).gameObject.AddComponent<Rigidbody> ();
				setMass (i);
			}
		}
		Debug.Log("Colliders added");
		Debug.Log("Rigidbody added");
		
		// The marker preview is hidden during simulation; clearMap and saveGJMap show it again.
		Marker.transform.GetChild (0).GetComponent<Renderer> ().enabled = false;
		
		// Waiting one frame lets the queued BoxCollider removals take effect before the joint rays
		// are cast.
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < maxCounter; i++) {
			if (block_array [i] != null) {
				// Experimental physics gives each block a single joint anchored to the world and
				// no joints between blocks.
				if(experimentalPhysics){
					setJointStatic (i);
				}else{
				// Casts six rays of joint_distance from the block. A hit on another block is
				// confirmed by a ray back from that object in the opposite direction, and then the
				// two are joined. Both blocks of a pair can each add a joint to the other.
				Ray ray = new Ray (block_array [i].transform.position, Vector3.up);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit, joint_distance)) {
					if (hit.transform.parent.gameObject != block_array [i]) {
						Ray ray2 = new Ray (hit.transform.gameObject.transform.position, Vector3.down);
						if (Physics.Raycast (ray2, joint_distance)) {
							setJoint (i, hit);
						}
					}
				}
				
				Ray ray3 = new Ray (block_array [i].transform.position, Vector3.left);
				if (Physics.Raycast (ray3, out hit, joint_distance)) {
					if (hit.transform.parent.gameObject != block_array [i]) {
						Ray ray4 = new Ray (hit.transform.gameObject.transform.position, Vector3.right);
						if (Physics.Raycast (ray4, joint_distance)) {
							setJoint (i, hit);
						}
					}
				}
				
				Ray ray5 = new Ray (block_array [i].transform.position, Vector3.down);
				if (Physics.Raycast (ray5, out hit, joint_distance)) {
					if (hit.transform.parent.gameObject != block_array [i]) {
						Ray ray6 = new Ray (hit.transform.gameObject.transform.position, Vector3.up);
						if (Physics.Raycast (ray6, joint_distance)) {
							setJoint (i, hit);
						}else{
							// If the ray back up from a block below misses, this block is anchored
							// to the world instead.
							setJointStatic(i);
						}
					}
				}
				
				Ray ray7 = new Ray (block_array [i].transform.position, Vector3.back);
				if (Physics.Raycast (ray7, out hit, joint_distance)) {
					if (hit.transform.parent.gameObject != block_array [i]) {
						Ray ray8 = new Ray (hit.transform.gameObject.transform.position, Vector3.forward);
						if (Physics.Raycast (ray8, joint_distance)) {
							setJoint (i, hit);
						}
					}
				}
				
				Ray ray9 = new Ray (block_array [i].transform.position, Vector3.right);
				if (Physics.Raycast (ray9, out hit, joint_distance)) {
					if (hit.transform.parent.gameObject != block_array [i]) {
						Ray ray10 = new Ray (hit.transform.gameObject.transform.position, Vector3.left);
						if (Physics.Raycast (ray10, joint_distance)) {
							setJoint (i, hit);
						}
					}
				}
				
				Ray ray11 = new Ray (block_array [i].transform.position, Vector3.forward);
				if (Physics.Raycast (ray11, out hit, joint_distance)) {
					if (hit.transform.parent.gameObject != block_array [i]) {
						Ray ray12 = new Ray (hit.transform.gameObject.transform.position, Vector3.back);
						if (Physics.Raycast (ray12, joint_distance)) {
							setJoint (i, hit);
						}
					}
				}
				}
			}
		}
		isPhysx = true;
	}

	public void loadMap(string name){
		clearMap ();
		loadSave = System.IO.File.ReadAllLines(name);
		GetComponent<CreateTerrain>().LoadNewTerrain(int.Parse(loadSave[0]));
		get_count = int.Parse(loadSave[1]);
		for (int counter = 2; counter < (get_count+2); counter++) {
			split = loadSave[counter].Split(' ');
			block_array [counter-2] = Instantiate (objectsToSpawnArray [int.Parse(split[6])], new Vector3 (int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3])), Quaternion.identity);
			block_array [counter-2].transform.GetChild (0).GetComponent<MeshRenderer> ().material = materialToSpawnArray [int.Parse(split[5])];
			block_array [counter-2].transform.GetChild (0).transform.eulerAngles = new Vector3 (270, int.Parse (split [4]), 0);
			material_array[counter-2] = int.Parse(split[5]);
			shape_array[counter-2] = int.Parse(split[6]);
		}
		mapChangesSaved = true;
	}

	/// <summary>
	/// Same format, but lines are separated by the letter n, matching saveGJMap. The callback runs
	/// after clearMap has already emptied the scene.
	/// </summary>
	public void loadGJMap(string name){
		clearMap ();
		DataStore.Get(name, true, (string result) => {
			loadSave = result.Split('n');
			GetComponent<CreateTerrain>().LoadNewTerrain(int.Parse(loadSave[0]));
			get_count = int.Parse(loadSave[1]);
			for (int counter = 2; counter < (get_count+2); counter++) {
				split = loadSave[counter].Split(' ');
				block_array [counter-2] = Instantiate (objectsToSpawnArray [int.Parse(split[6])], new Vector3 (int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3])), Quaternion.identity);
				block_array [counter-2].transform.GetChild (0).GetComponent<MeshRenderer> ().material = materialToSpawnArray [int.Parse(split[5])];
				block_array [counter-2].transform.GetChild (0).transform.eulerAngles = new Vector3 (270, int.Parse (split [4]), 0);
				material_array[counter-2] = int.Parse(split[5]);
				shape_array[counter-2] = int.Parse(split[6]);
			}
			mapChangesSaved = true;
			// Fracture objects are removed again once the loaded blocks exist.
			foreach (GameObject oFracture in GameObject.FindGameObjectsWithTag("fracture")) {
				Destroy(oFracture);
			}
		});
	}
	/// <summary>
	/// Only saves in edit mode. Live blocks are written to consecutive lines numbered from 0, so
	/// gaps between slots are not kept; positions are truncated to int.
	/// </summary>
	public void saveMap(string name){
		if (!isPhysx) {
			loadSave = new string[get_count + 2];
			int counter3 = 2;
			for (int counter2 = 0; counter2 < maxCounter; counter2++) {
				if (block_array [counter2] != null) {
					loadSave [counter3] = "" + (counter3 - 2) + " " + (int)block_array [counter2].transform.position.x + " " + (int)block_array [counter2].transform.position.y + " " + (int)block_array [counter2].transform.position.z + " " + (Mathf.RoundToInt (block_array [counter2].transform.GetChild (0).transform.eulerAngles.y) + " " + material_array [counter2] + " " + shape_array [counter2]);
					counter3++;
				}
			}
			loadSave [0] = "" + GetComponent<CreateTerrain> ().localCopy;
			// The count written is the number of block lines actually produced.
			loadSave [1] = "" + (counter3 - 2);
			System.IO.File.WriteAllLines (name, loadSave);
			mapChangesSaved = true;
		}
	}
	public void saveGJMap(string name){
		if (!isPhysx) {
			loadSave = new string[get_count + 2];
			int counter3 = 2;
			for (int counter2 = 0; counter2 < maxCounter; counter2++) {
				if (block_array [counter2] != null) {
					loadSave [counter3] = "" + (counter3 - 2) + " " + (int)block_array [counter2].transform.position.x + " " + (int)block_array [counter2].transform.position.y + " " + (int)block_array [counter2].transform.position.z + " " + (Mathf.RoundToInt (block_array [counter2].transform.GetChild (0).transform.eulerAngles.y) + " " + material_array [counter2] + " " + shape_array [counter2]);
					counter3++;
				}
			}
			
			loadSave [0] = "" + GetComponent<CreateTerrain> ().localCopy;
			loadSave [1] = "" + (counter3 - 2);
			// Every line, including the last, is followed by the letter n, the separator loadGJMap
			// splits on.
			string mapText = "";
			for(int i = 0; i < loadSave.Length;i++){
				mapText += loadSave[i] + "n";
			}
			// The map counts as saved once the data store says the value is stored.
			DataStore.Set(name, mapText, true, (bool success) => {
				mapChangesSaved = success;
			});
			
			// Shows the marker preview again after a data-store save.
			Marker.transform.GetChild (0).GetComponent<Renderer> ().enabled = true;
		}
	}
	
	/// <summary>
	/// Restores edit mode: clears undo counts, resets time scale and solver iterations at once,
	/// destroys every block and the tagged leftovers, and sets the live count to zero. The undo
	/// step position itself is left where it was.
	/// </summary>
	public void clearMap(){
		Marker.transform.GetChild (0).GetComponent<Renderer> ().enabled = true;
		for (int counter = 0; counter < undo_counter.Length; counter++) {
			undo_counter[counter] = 0;
		}
		slowMotion = false;
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.03333f * Time.timeScale;
		
		if(experimentalPhysics){
			
			Physics.defaultSolverIterations = 2;
			
		}else{
			
			Physics.defaultSolverIterations = 7;
		}
		isPhysx = false;
		for (int counter = 0; counter < maxCounter; counter++) {
			if (block_array [counter] != null) {
				Destroy (block_array [counter]);
				block_array [counter] = null;
			}
		}
		foreach (GameObject oFracture in GameObject.FindGameObjectsWithTag("fracture")) {
			Destroy(oFracture);
		}
		foreach (GameObject ball in GameObject.FindGameObjectsWithTag("ball")) {
			Destroy(ball);
		}
		foreach (GameObject explosion in GameObject.FindGameObjectsWithTag("Explosion")) {
			Destroy(explosion);
		}
		
		Resources.UnloadUnusedAssets();
		get_count = 0;
		
	}
	
	/// <summary>
	/// Chooses a mass from the renderer's material instance name. Names not listed keep the
	/// Rigidbody's default mass.
	/// </summary>
	void setMass(int i){
		rigBody = block_array [i].transform.GetChild (0).gameObject.GetComponent<Rigidbody>();
		switch (block_array [i].transform.GetChild (0).GetComponent<MeshRenderer> ().material.name) {
		case "brick_material (Instance)":
			rigBody.mass = 10;
			break;
		case "rock_material (Instance)":
			rigBody.mass = 10;
			break;
		case "wood_material (Instance)":
			rigBody.mass = 2;
			break;
		case "metal_material (Instance)":
			rigBody.mass = 12;
			break;
		case "glass_material (Instance)":
			rigBody.mass = 3;
			break;
		case "sand_material (Instance)":
			rigBody.mass = 1;
			break;
		case "tree_material (Instance)":
			rigBody.mass = 2;
			break;
		}
	}
	
	/// <summary>
	/// Joins the block's child to the rigidbody of the collider the ray hit.
	/// </summary>
	void setJoint(int i, RaycastHit hit){
		FixedJoint fixedJoint = block_array [i].transform.GetChild (0).gameObject.AddComponent<FixedJoint> ();
		fixedJoint.connectedBody = hit.rigidbody;
		setBreakForce (i, fixedJoint);
	}
	
	/// <summary>
	/// With no connected body, the joint holds the block to its position in the world.
	/// </summary>
	void setJointStatic(int i){
		FixedJoint fixedJoint = block_array [i].transform.GetChild (0).gameObject.AddComponent<FixedJoint> ();
		setBreakForce (i, fixedJoint);
	}
	
	/// <summary>
	/// Force and torque limits share one value per material, from 100 for sand to 4000 for metal.
	/// Names not listed keep the joint's default, which never breaks.
	/// </summary>
	void setBreakForce(int i, FixedJoint joint){
		switch (block_array [i].transform.GetChild (0).GetComponent<MeshRenderer> ().material.name) {
		case "brick_material (Instance)":
			joint.breakForce = 2500;
			joint.breakTorque = 2500;
			break;
		case "rock_material (Instance)":
			joint.breakForce = 1500;
			joint.breakTorque = 1500;
			break;
		case "wood_material (Instance)":
			joint.breakForce = 500;
			joint.breakTorque = 500;
			break;
		case "metal_material (Instance)":
			joint.breakForce = 4000;
			joint.breakTorque = 4000;
			break;
		case "glass_material (Instance)":
			joint.breakForce = 200;
			joint.breakTorque = 200;
			break;
		case "sand_material (Instance)":
			joint.breakForce = 100;
			joint.breakTorque = 100;
			break;
		case "tree_material (Instance)":
			joint.breakForce = 300;
			joint.breakTorque = 300;
			break;
		}
	}
}
