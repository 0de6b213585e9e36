/*
 * Plain display data for a card: its id, icon, name and description, with no clone method or
 * protobuf attributes.
 */
using UnityEngine;
using Games.Tdp.Data.Static;
using ProtoBuf;

namespace Games.Tdp.Data.Static
{
    public class CardViewData
    {
        public string id;
        public string icon;
        public string name;
        public string description;

        public CardViewData()
        {
        }
    }
}
