/// <summary>
/// Names the spawnable effects, including impacts, blood, muzzle flashes, barrel explosions, smoke
/// and menu sparks. Values run implicitly from none at 0, so inserting a member renumbers every
/// member after it.
/// </summary>
public enum ExplosionGraphics
{
    none = 0,	// does NOTHING!
    
    proxy_glass,
	explosion_barrel_1,
	explosion_barrel_2,
	BulletHitGround,	// a puff o'sand!
	BarrelHiss,	// A second small fx to be spawned with explosion_barrel_1/2
    BloodProjector,
    SparkBullet,
    SparkBlood,
    BloodFX,	
    DeprecatedBulletTrail,
	muzzle_17,
	muzzle_6,
	muzzle_5,
	muzzle_3,
	explosion_barrel_slow,
	BarrelHissUnscaled,	// Same as BarrelHiss, but the particles wont be scaled
    NormalBulletTrail,
	BarrelSmoke,
	Blood_Gouge_2,
	MuzzleSmoke,
    MenuSpark_Yellow,
    MenuSpark_White,
    Menu_Blood_Cutout,
    levelExplosionSpecial,
    levelExplosionRegular,
};
