/*
 * Static game-wide state: current and previous game state, level size and data path.
 */
using UnityEngine;
internal static class Global
{
  public static GameState gameState;
  public static GameState preGameState;
  public static int levelSize = 48;
  public static string datapath = Application.dataPath;

}
