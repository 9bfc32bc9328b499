/*
 * Callback type that receives a JsonableGameState passed as jsonableGameSettings.
 */
namespace SpaceCraft
{
    public delegate void OnValidateSettings(JsonableGameState jsonableGameSettings);
}
