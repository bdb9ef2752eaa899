using System;
using WELLEVIO.Particles;
using Microsoft.Xna.Framework;	// For Color

namespace WELLEVIO.Particles
{
	/// <summary>
	/// A linked-list node to make tweening easier of an emitter.
	/// </summary>
	/// <remarks>Typically, I wouldn't recommend a linked-list in an array-styled node, but it'll work for this instance.</remarks>
	public class PropertyNode<V>
	{
		public V     value;
		public float time;
		public PropertyNode<V> next;
		public bool isStepped;

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyNode"/> class.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="time">Time.</param>
		public PropertyNode ( V value, float time )
		{
			this.value = value;
			this.time = time;
			this.next = null;
			this.isStepped = false;
		}

		/// <summary>
		/// Create a linked list from the given data
		/// </summary>
		/// <returns>The list.</returns>
		/// <param name="data">Data.</param>
		public static PropertyNode<float> CreateList( ValueList<float> data )
		{
			ValueStep<float>[] steps = data.List;
			PropertyNode<float> head, startNode;
			// The list must hold at least one step; an empty array throws here.
			ValueStep<float> step = steps [0];
			startNode = head = new PropertyNode<float>( step.Value, step.Time );

			// A single step, or two steps with equal values, yields only the head node. Three or
			// more steps always build the full chain, even when all values match.
			if ( steps.Length > 2 || (steps.Length == 2 && steps[1].Value != step.Value) )
			{
				for (int i = 1; i < steps.Length; i++)
				{
					step = steps [i];
					head.next = new PropertyNode<float> (step.Value, step.Time);
					head = head.next;
				}
			}

			// Only the head node carries isStepped; later nodes keep false.
			startNode.isStepped = data.IsStepped;
			return startNode;
		}

		public static PropertyNode<Color> CreateList( ValueList<Color> data )
		{
			ValueStep<Color>[] steps = data.List;
			PropertyNode<Color> head, startNode;
			ValueStep<Color> step = steps [0];
			startNode = head = new PropertyNode<Color>( step.Value, step.Time );

			// Equality here uses Color's operator, so all four channels must match for the two
			// steps to collapse.
			if ( steps.Length > 2 || (steps.Length == 2 && steps[1].Value != step.Value) )
			{
				for (int i = 1; i < steps.Length; i++)
				{
					step = steps [i];
					head.next = new PropertyNode<Color> (step.Value, step.Time);
					head = head.next;
				}
			}

			startNode.isStepped = data.IsStepped;
			return startNode;
		}

		public static PropertyNode<string> CreateList( ValueList<string> data )
		{
			ValueStep<string>[] steps = data.List;
			PropertyNode<string> head, startNode;
			ValueStep<string> step = steps [0];
			startNode = head = new PropertyNode<string>( step.Value, step.Time );

			if ( steps.Length > 2 || (steps.Length == 2 && steps[1].Value != step.Value) )
			{
				for (int i = 1; i < steps.Length; i++)
				{
					step = steps [i];
					head.next = new PropertyNode<string> (step.Value, step.Time);
					head = head.next;
				}
			}

			startNode.isStepped = data.IsStepped;
			return startNode;
		}

		// Single
		public static PropertyNode<float> CreateList( BasicTweenable<float> data )
		{
			PropertyNode<float> head = new PropertyNode<float>( data.start, 0 );
			// Equal ends give a lone node at time 0; otherwise the end sits at time 1, so time
			// runs from 0 to 1.
			if ( data.end != data.start )
				head.next = new PropertyNode<float> (data.end, 1);
			return head;
		}

		// Single
		public static PropertyNode<Color> CreateList( BasicTweenable<string> data )
		{
			PropertyNode<Color> head = new PropertyNode<Color>( ParticleUtils.HexToRGB( data.start ), 0 );
			// Start and end are compared as hex strings before conversion, not as colours.
			if ( data.end != data.start )
				head.next = new PropertyNode<Color> (ParticleUtils.HexToRGB( data.end ), 1);
			return head;
		}

	}

}
