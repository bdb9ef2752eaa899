/*
 * Keeps unique lists of throwable and destructible components and applies area effects to them.
 * Throwables are pushed either inside a cone in front of a position or away from an explosion
 * center. Destructibles within a radius are broken, which also triggers screen shake and paint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Throwable_Manager : Template
{
	private List<Component_Throwable> mAllThrowable = new List<Component_Throwable>();
	private List<Component_Destructible> mAllDestructible = new List<Component_Destructible>();
	public Throwable_Manager (uint transID) : base(transID) { }

	public override void Start ()
	{
	}

	/// <summary>
	/// Registers the throwable.
	/// </summary>
	/// <param name="thrwble">Thrwble.</param>
	public void RegisterThrowable(Component_Throwable thrwble)
	{
		// Duplicates are ignored, so each component is pushed at most once per call.
		if(mAllThrowable.Contains(thrwble))
		{
			return;
		}
		mAllThrowable.Add(thrwble);
	}

	/// <summary>
	/// Pushs the arc towards.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="dir">Direction.</param>
	/// <param name="range">Range.</param>
	/// <param name="arc">Arc.</param>
	/// <param name="force">Force.</param>
	public void PushArcTowards(Vector3 pos, Vector3 dir, float range = 2f, float arc = 90, float force = 1f)
	{
		Debug.Log("thrower");
		foreach(Component_Throwable thr in mAllThrowable)
		{
			Debug.Log("throwin!");

			Vector3 dist = thr.transform.position - pos;
			// check range
			float sqr_mag = dist.GetSquaredMagnitude();
			// Comparing squared lengths avoids a square root. Example: with range 2, any offset
			// whose squared length is at most 4 passes.
			if(sqr_mag <= range*range)
			{
				dist.Normalize();
				// angle between forward vector and ray to object
				double theta = Math.Acos(Vector3.DotProduct(dir, dist) / (dir.GetMagnitude() * dist.GetMagnitude()));
				// arc is the largest angle from dir, so the default 90 covers a half-plane, 180
				// degrees in total.
				if(theta * 180.0 / Math.PI <= arc)
				{
					float oomph = force;
					Vector2 newPushForce;

					// Every object in the cone is pushed along dir, not along its own offset from
					// pos.
					newPushForce.x = dir.x;
					newPushForce.y = dir.y;

					newPushForce *= oomph;
					thr.ThrowThis(newPushForce);
					// ignore Z val -> should always be on the same plane
				}

			}

		}

	}

	public void ExplodeOut(Vector3 origin, float radius, float force)
	{
		foreach(Component_Throwable thr in mAllThrowable)
		{
			// Don't throw deactive object:
			if(!thr.transform.isActive)
				continue;

			if(Vector3.GetDistance(origin, thr.transform.position) <= radius)
			{
				float mag = (origin - thr.transform.position).GetMagnitude();
				Vector3 separation = thr.transform.position - origin;
				// Dividing by the distance makes the push a unit direction times force, whatever
				// the object's distance inside the radius.
				thr.ThrowThis(new Vector2(separation.x, separation.y) * force * (1f / mag));
			}
		}	
	}

	/// <summary>
	/// Registers the destructible.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void RegisterDestructible(Component_Destructible obj)
	{
		if(mAllDestructible.Contains(obj))
		{
			return;
		}
		mAllDestructible.Add(obj);

	}

	public void BreakObjects(Vector3 origin, float radius)
	{
		foreach(Component_Destructible dObj in mAllDestructible)
		{
			// Already broken objects are skipped, so each one breaks, shakes and paints only once.
			if(dObj.mIsBroken)
				continue;

			Vector3 separation = dObj.transform.globalPosition - origin;
			separation.y = separation.y * dObj.transform.scale.y;

			// The break test uses plain distance between global positions.
			float dist = Vector3.GetDistance(origin, dObj.transform.globalPosition);
			if(dist <= radius)
			{
				dObj.BreakDestructible();
				CameraControllerComponent.AddScreenshake(1.2f);
				Render.PaintArea(dObj.transform.globalPosition, new Vector3(0f,0f,8f), 8f);
			}


		}
	}
}
