/*
 * Defines option enums for Xft effects: affector kinds, bomb decay and shape, collision modes,
 * colour change and gradient behaviour, emission directions and spline emit positions. The member
 * order sets each value's underlying integer.
 */
namespace Xft
{
	public enum AFFECTORTYPE
	{
		RotateAffector,
		UVAffector,
		UVRotAffector,
		ScaleAffector,
		ColorAffector,
		GravityAffector,
		BombAffector,
		AirFieldAffector,
		JetAffector,
		VortexAffector,
		TurbulenceAffector,
		DragAffector,
		SineAffector,
		UVScaleAffector
	}

	public enum BOMBDECAYTYPE
	{
		None,
		Linear,
		Exponential
	}

	public enum BOMBTYPE
	{
		Planar,
		Spherical,
		Cylindrical
	}

	public enum COLLITION_TYPE
	{
		Sphere,
		CollisionLayer,
		Plane
	}

	public enum COLOR_CHANGE_TYPE
	{
		Constant,
		Gradient
	}

	public enum COLOR_GRADUAL_TYPE
	{
		CLAMP,
		LOOP,
		REVERSE,
		CURVE
	}

	public enum DIRECTION_TYPE
	{
		Planar,
		Cone,
		Sphere,
		Cylindrical,
		Spline
	}

	public enum EEmitSplinePos
	{
		StartPoint,
		Random,
		Uniformly
	}
}
