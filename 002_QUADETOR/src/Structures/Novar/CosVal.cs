using System;

namespace QUADETOR.Structures.Novar
{
	/// <summary>
	/// Power factor of the fundamental, kept with the active and reactive power it comes from
	/// (cos φ = P / sqrt(P² + Q²), as SmpActDataC computes it).
	/// </summary>
	public class CosVal
	{
		public float P;
		public float Q;

		public CosVal(float P, float Q)
		{
			this.P = P;
			this.Q = Q;
		}

		public float Value
		{
			// An invalid power (negative infinity) gives an invalid cos φ.
			get { return (float.IsInfinity(P) || float.IsInfinity(Q)) ? float.NegativeInfinity : P / (float)Math.Sqrt((double)(P * P + Q * Q)); }
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
