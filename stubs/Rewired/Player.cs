// Stand-in for Rewired's input: a player whose actions the host presses, each for the next frame.
// Not Rewired: a plain replacement, with no devices.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();

        public static Player GetPlayer(int playerId)
        {
            if (!Players.TryGetValue(playerId, out var player))
                Players[playerId] = player = new Player();
            return player;
        }
    }

    public class Player
    {
        private readonly Dictionary<int, int> _pressedOnFrame = new Dictionary<int, int>();

        // Held down during the next frame, and just pressed in it.
        public void Press(int actionId) => _pressedOnFrame[actionId] = Time.frameCount + 1;

        public bool GetButtonDown(int actionId) => GetButton(actionId);

        public bool GetButton(int actionId) =>
            _pressedOnFrame.TryGetValue(actionId, out var frame) && frame == Time.frameCount;
    }
}
