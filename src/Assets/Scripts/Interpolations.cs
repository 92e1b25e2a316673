/*
 * Easing curves that map a progress value, normally 0 to 1, to an output value. Shared instances
 * sit in Interpolations, and Mix chains two curves.
 */
using System;
using UnityEngine;

namespace Assets.Scripts {
	public class Interpolations {
		public static Interpolation linear = new Linear();
		public static Interpolation sine = new Sine();
		public static Interpolation sineIn = new SineIn();
		public static Interpolation sineOut = new SineOut();
	}
	
	public class Linear : Interpolation {
		public float apply (float f) {
			return f;
		}
	}
	

	public class SineIn : Interpolation {
		public float apply(float a) {
			return (float) (1d - Math.Cos(a*Math.PI/2d));
		}
	}

	public class SineOut : Interpolation {
		public float apply(float a) {
			return (float) Math.Sin(a*Math.PI/2d);
		}
	}
	
	public class Sine : Interpolation {
		public float apply (float f) {
			// Ease in and out: 0 maps to 0, 0.5 to 0.5, and 1 to 1.
			return (float) ((1d - Math.Cos(f*Math.PI))/2d);
		}
	}

	public class Parabola : Interpolation {	
		public float len;
		
		public Parabola (float len) {
			this.len = len;
		}

		/// <summary>
		/// An arc that is 1 at f=0 and at f=1 and peaks at 1+len at f=0.5; for example, len 0.2
		/// gives 1.2 at the peak.
		/// </summary>
		public float apply (float f) {
			float t = f*2 - 1;
			float val = -(t*t - 1)*len;
			return 1 + val;
		}
	}
	
	public class Mix : Interpolation {
		public float t0;
		private Interpolation i0, i1;
		
		public Mix (Interpolation i0, Interpolation i1, float t0) {
			this.i0 = i0;
			this.i1 = i1;
			this.t0 = t0;
		}
				
		public float apply (float f) {
			// Splits progress at t0 and rescales each part to 0..1. With t0 at 0.25, f at 0.625
			// becomes i1.apply(0.5).
			if (f <= t0)
				return i0.apply(f/t0);
			
			return i1.apply((f - t0)/(1 - t0));
		}
	}
}
