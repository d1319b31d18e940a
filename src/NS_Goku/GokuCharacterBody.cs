/*
 * Subclasses the game's CharacterBody without adding or overriding any members.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NS_Goku
{
    public class GokuCharacterBody : CharacterBody
    {

    }
}
