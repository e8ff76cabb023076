namespace MallMiniGame
{
    // Munition classes (BaseProjectile subclasses): "MallMiniGame." + the name is the type the chameleon's pool hands out
    public enum ProjectileType
    {
        Cannonball,
        Missile,
        TommyGun,
        Grenade,
        FlameThrower
    }
}
