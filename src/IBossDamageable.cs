/// <summary>
/// A boss that the player's dash can hurt: miraiBehaviour and FangBehaviour.
/// </summary>
public interface IBossDamageable
{
    void TakeDamage(float amount);
}
