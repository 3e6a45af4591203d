/// <summary>
/// The particle effects EffectsManager spawns.
/// </summary>
public enum ParticleName
{
    Angry,
}
