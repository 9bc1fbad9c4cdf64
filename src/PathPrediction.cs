/*
 * Predicts the car's future 2D flight under gravity and linear drag and finds where it will land.
 * Start precomputes coefficients that advance a state by stepCountPerSample physics steps in one
 * closed-form move. For local players it then repeatedly waits for a fixed update, calls
 * Recalculate and pauses half a second. Recalculate fills points with evenly timed samples, then
 * CalculateLanding raycasts between sample groups, refines the first hit and moves later points
 * along the surface. Other code reads the points by time or predicts one step ahead.
 */
using UnityEngine;
using System.Collections;

public class PathPrediction : MonoBehaviour 
{
	private Rigidbody carRigidbody;
	private int layerMask;

	/// <summary>
	/// The field initialiser reads the fixed timestep when the component is created; a value set in
	/// the inspector replaces it.
	/// </summary>
	public float stepSize = Time.fixedDeltaTime;	// try to be same as fixed update deltatime
	public int stepCountPerSample = 5;
	public int samplesPerRaycast = 6;
	public int raycastCount = 4;

	private float sampleTime;
	private PredictionPoint[] points;

	private Vector2 gravity;
	private float drag;
	/// <summary>
	/// Velocity multiplier per step, clamped to 0..1; for example, drag 0.1 with step 0.02 gives
	/// 0.998.
	/// </summary>
	private float dragFactor;
	// ax = velConst + velVel * vx
	// vx = velVel * vx + velConst
	// x = x + vx * posVel + posConst
	private float velvel;
	private Vector2 velconst;
	private float posvel;
	private Vector2 posconst;

	/// <summary>
	/// Stays at infinity after a recalculation with no hit, and landingAngle and landingSpeed then
	/// keep their previous values.
	/// </summary>
	public float landingPredictedTime;
	public float landingAngle;
	public Vector2 landingSpeed;

	/// <summary>
	/// Start time of the current sample set, equal to points[0].time.
	/// </summary>
	public float predictionTime;

	public bool isRemotePlayer;


	IEnumerator Start() 
	{
		carRigidbody = rigidbody;

		// Raycasts only test layers 10 and 11.
		layerMask = 1 << 10 | 1 << 11;
		sampleTime = stepCountPerSample * stepSize;
		// Defaults give 4 * 6 + 1 = 25 points: index 0 is the start, and each raycast spans 6
		// sample intervals, the last ending at index 24.
		points = new PredictionPoint[raycastCount * samplesPerRaycast + 1];

		CalculateCoefficients();

		// remote players should handle their own prediction
		if(!isRemotePlayer) {
			while(true) {
				
				// Waiting for the fixed update reads the rigidbody right after a physics step.
				yield return new WaitForFixedUpdate();
				
				Recalculate();
				
				yield return new WaitForSeconds(.5f);
			}
		}
	}

	/// <summary>
	/// Each step does v = (v + g*dt) * f, then x += v*dt, with f = dragFactor. Unrolling n steps
	/// gives v_n = f^n*v + dt*g*(f+...+f^n) and x_n = x + dt*(f+...+f^n)*v + dt²*g*(sum of those
	/// partial sums). The loop builds o = f^n, velV = f+...+f^n, and velC as the sum of velV's
	/// running values. With no drag and n = 5 that gives velvel 1, velV 5 and velC 15. Only Start
	/// calls this, so later changes to drag or gravity are not picked up.
	/// </summary>
	void CalculateCoefficients() 
	{
		// just to make our lives easier later on
		// assuming rigidbody is constant

		// ax = G			if no drag

		// vx = vx + ax * t = vx + g * t
		// x = x + vx * t + .5 * ax * t * t
		// x = x + (vx + .5 * g * t) * t

		gravity = Physics.gravity;
		drag = carRigidbody.drag;
		dragFactor = Mathf.Clamp01( 1.0f - drag * stepSize );

		float o = 1.0f;
		float velV = 0.0f;
		float velC = 0.0f;
		for( int i = 0; i < stepCountPerSample; ++i ) {
			o *= dragFactor;
			velV += o;
			velC += velV;
		}
		velvel = o;
		velconst = stepSize * velV * gravity;
		posvel = stepSize * velV;
		posconst = stepSize * stepSize * velC * gravity;
	}

	/// <summary>
	/// Order matters, because CalculateLanding reads and rewrites the points CalculateSamples has
	/// just written.
	/// </summary>
	public void Recalculate(float startingTime, Vector2 startingPosition, Vector2 startingVelocity) 
	{
		// calculate trajectory points that would happen in future
		CalculateSamples(startingTime, startingPosition, startingVelocity);

		// search for landing
		CalculateLanding();
	}

	public void Recalculate() 
	{
		// use cars current values
		Recalculate(Time.time, carRigidbody.worldCenterOfMass, carRigidbody.velocity);
	}

	/// <summary>
	/// Linear scan for the point whose time is nearest the query; when two are equally near, the
	/// earlier index is kept.
	/// </summary>
	public PredictionPoint GetBestPredictionPoint(float time) 
	{
		float mindif = float.PositiveInfinity;
		int closest = -1;

		for(int i=0; i<points.Length; ++i) {
			float diff = Mathf.Abs( points[i].time - time );
			if(diff < mindif) {
				mindif = diff;
				closest = i;
			}
		}
		return points[closest];
	}
	
	public void GetPredictedPositionVelocity(float time, out Vector2 interpolatedPosition, out Vector2 interpolatedVelocity) 
	{
		// Finds the first point at or after the time. Queries at or before points[0] return it,
		// and queries past the last point return the last point.
		int idxR = -1;
		for (int i = 0; i < points.Length; i++) {
			if(points[i].time >= time) {
				idxR = i; break;
			}
		}

		if(idxR == 0) {
			interpolatedPosition = points[0].position;
			interpolatedVelocity = points[0].velocity;
			return;
		}

		if(idxR == -1) {
			interpolatedPosition = points[points.Length - 1].position;
			interpolatedVelocity = points[points.Length - 1].velocity;
			return;
		}

		float interpolant = (time - points[idxR - 1].time) / (points[idxR].time - points[idxR - 1].time);
		// The fraction of the interval is rounded to whole steps and simulated from the previous
		// point; for example, 40% into a 5-step interval gives 2 steps.
		int count = Mathf.RoundToInt(interpolant * stepCountPerSample);

		Vector2 pos = points[idxR - 1].position;
		Vector2 vel = points[idxR - 1].velocity;
		for (int i = 0; i < count; ++i) {
			vel += gravity * stepSize;
			vel *= dragFactor;
			pos += vel * stepSize;
		}

		interpolatedPosition = pos;
		interpolatedVelocity = vel;
	}

	/// <summary>
	/// Each point advances the previous one by sampleTime using the closed-form coefficients
	/// instead of looping over single steps.
	/// </summary>
	void CalculateSamples(float startingTime, Vector2 startingPosition, Vector2 startingVelocity) 
	{
		predictionTime = startingTime;

		Vector2 position = startingPosition;
		Vector2 velocity = startingVelocity;

		Vector2 nextPos;
		Vector2 nextVel;

		PredictionPoint p;
		p.position = position;
		p.velocity = velocity;
		p.time = predictionTime;
		points[0] = p;

		for (int i = 1; i < points.Length; ++i) {
			nextPos = position + velocity * posvel + posconst;
			nextVel = velocity * velvel + velconst;

			p.time += sampleTime;
			p.position = nextPos;
			p.velocity = nextVel;
			points[i] = p;
					
			position = nextPos;
			velocity = nextVel;
		}
	}

	/// <summary>
	/// Each cast follows the straight chord from a group's first sample to its last, not the curved
	/// path, and the break stops at the first group that hits.
	/// </summary>
	void CalculateLanding() 
	{
		landingPredictedTime = float.PositiveInfinity;
		RaycastHit hit;
		int cast=0;
		for (; cast < raycastCount; ++cast) {
			Vector2 s = points[cast * samplesPerRaycast].position;
			Vector2 e = points[(cast + 1) * samplesPerRaycast].position;
			Vector2 d = e - s;
			float dm = d.magnitude;
			if(Physics.Raycast(s, d, out hit, dm, layerMask)) {

				// hit earlier from s to e
				// find a better approximation for the accurate hit point
				Vector2 hp = hit.point;

				// whichever point is closer to hit point, 
				// we need to approximate close to that
				int closest = cast * samplesPerRaycast;
				float mindist = (s - hp).sqrMagnitude;
				float dist;
				// The search covers the group's own samples but not its end sample e.
				for (int i = cast * samplesPerRaycast + 1; i < (cast + 1) * samplesPerRaycast; ++i) {
					dist = (points[i].position - hp).sqrMagnitude;
					if(mindist > dist) {
						mindist = dist;
						closest = i;
					}
				}

				// calculate from a previous point to make sure all needed points will be used
				int recalcStart = Mathf.Max(0, closest - 1);

				Vector2 pos = points[recalcStart].position;
				Vector2 vel = points[recalcStart].velocity;
				float time = points[recalcStart].time;
				landingPredictedTime = time;
				Vector2 bestSample = pos;
				Vector2 hitSpeed = vel;
				// check landing time
				mindist = (pos - hp).sqrMagnitude;
				// Stepping 2 * stepCountPerSample times from one sample before the closest covers
				// the intervals on both sides of it, and the step nearest the hit wins.
				int recalcCount = 2 * stepCountPerSample;
				for (int i = 0; i < recalcCount; ++i) {
					time += stepSize;
					vel += gravity * stepSize;
					vel *= dragFactor;
					pos += vel * stepSize;
					dist = (pos - hp).sqrMagnitude;
					if(mindist > dist) {
						mindist = dist;
						landingPredictedTime = time;
						hitSpeed = vel;
						bestSample = pos;
					}
				}

				// The landing sample replaces the closest point, so that point's time leaves the
				// sampleTime grid.
				points[closest].time = landingPredictedTime;
				Vector2 n = hit.normal.normalized;
				// Angle of the surface normal from vertical, in degrees: normal (0,1) gives 0 and
				// (-0.707,0.707) gives 45.
				landingAngle = Mathf.Atan2(-n.x, n.y) * Mathf.Rad2Deg;
				points[closest].position = bestSample;
				// Removing the velocity's component along the normal leaves the speed along the
				// surface; for example, (4,-3) on flat ground gives (4,0).
				Vector2 pspdatland = hitSpeed - n * Vector2.Dot(hitSpeed, n);
				landingSpeed = pspdatland;
				points[closest].velocity = pspdatland;

				// correct following positions
				if(closest+1 < points.Length) {
					// Later points slide along the surface at that constant speed with their times
					// kept. The first one uses its own time since landing, and each later one adds
					// one sampleTime of travel.
					points[closest+1].position = bestSample + (points[closest+1].time - landingPredictedTime) * pspdatland;
					points[closest+1].velocity = pspdatland;
					Vector2 displacement = pspdatland * sampleTime;
					
					for (int i = closest+2; i < points.Length; ++i) {
						points[i].position = points[i-1].position + displacement;
						points[i].velocity = pspdatland;
					}
				}

				break;
			}
		}
	}

	/// <summary>
	/// Applies one step of the same update rule to the rigidbody's current state. The angle adds
	/// the angular velocity, damped by angularDrag over one step and converted from radians to
	/// degrees.
	/// </summary>
	public void PredictOneFrame(out Vector2 position, out float angle) 
	{
		position = carRigidbody.worldCenterOfMass;
		Vector2 velo = carRigidbody.velocity;
		velo += gravity * stepSize;
		velo *= dragFactor;
		position += velo * stepSize;

		angle = carRigidbody.rotation.eulerAngles.z;
		float av = carRigidbody.angularVelocity.z * ( 1.0f - carRigidbody.angularDrag * stepSize ) * Mathf.Rad2Deg;
		angle += av * stepSize;
	}
}
