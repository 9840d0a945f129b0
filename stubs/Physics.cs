// Stand-in for the Unity engine's physics (UnityEngine), with only the members that the game's
// scripts call. Rays are cast against the box of each active collider (a mesh collider counts as a
// unit box; boxes don't turn); bodies keep their mass and velocity, and joints what they connect,
// but nothing is simulated.
using System;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = Vector3.From(System.Numerics.Vector3.Normalize(direction.n));
		}
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Transform transform;
		public Rigidbody rigidbody;
	}

	public class Collider : Component {
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class MeshCollider : Collider {
		public bool convex;
	}

	public enum ForceMode {
		Impulse
	}

	public class Rigidbody : Component {
		public float mass = 1;
		public Vector3 velocity;
		public bool freezeRotation;

		public void AddForce(Vector3 force, ForceMode mode) {
			velocity += force / mass;
		}
	}

	public class FixedJoint : Component {
		public Rigidbody connectedBody;
		public float breakForce = float.PositiveInfinity;
		public float breakTorque = float.PositiveInfinity;
	}

	public static class Physics {
		public static int defaultSolverIterations = 6;

		public static bool Raycast(Ray ray, float maxDistance) {
			return Raycast(ray, out _, maxDistance);
		}

		/// <summary>
		/// The nearest collider box that the ray enters within maxDistance; a box that holds the
		/// ray's origin is not hit. With no hit the hit is left empty.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity) {
			hit = new RaycastHit();
			bool found = false;
			foreach (GameObject g in Engine.objects) {
				if (!g.activeInHierarchy) {
					continue;
				}
				foreach (Collider c in g.GetComponents<Collider>()) {
					Vector3 centre = g.transform.position;
					Vector3 size = c is BoxCollider box ? box.size : new Vector3(1, 1, 1);
					float near = float.NegativeInfinity, far = float.PositiveInfinity;
					int axis = 0;
					for (int i = 0; i < 3; i++) {
						float o = ray.origin[i] - centre[i], d = ray.direction[i], h = size[i] / 2;
						if (d == 0) {
							if (Math.Abs(o) > h) {
								far = float.NegativeInfinity;
							}
							continue;
						}
						float t1 = (-h - o) / d, t2 = (h - o) / d;
						if (Math.Min(t1, t2) > near) {
							near = Math.Min(t1, t2);
							axis = i;
						}
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (near < 0 || near > far || near > maxDistance || (found && near >= hit.distance)) {
						continue;
					}
					found = true;
					float[] normal = new float[3], point = { ray.origin.x + ray.direction.x * near, ray.origin.y + ray.direction.y * near, ray.origin.z + ray.direction.z * near };
					normal[axis] = -Math.Sign(ray.direction[axis]);
					// The point lies on the face exactly, so that rounding it to the grid is stable.
					point[axis] = centre[axis] + normal[axis] * size[axis] / 2;
					hit = new RaycastHit {
						point = new Vector3(point[0], point[1], point[2]),
						normal = new Vector3(normal[0], normal[1], normal[2]),
						distance = near,
						transform = g.transform,
						rigidbody = g.GetComponent<Rigidbody>()
					};
				}
			}
			return found;
		}
	}
}
