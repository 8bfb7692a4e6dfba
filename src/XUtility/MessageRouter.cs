using System.Collections.Generic;

namespace XUtility
{
    /// <summary>
    /// Synchronous message bus: Notify calls every handler subscribed to the key, in the order they
    /// subscribed. A handler may subscribe or unsubscribe while a message is being delivered; a
    /// handler removed during delivery is not called any more, one added is called from the next
    /// message on.
    /// </summary>
    public class MessageRouter<T>
    {
        private readonly Dictionary<T, List<CustomerAction<T, object>>> handlers = new Dictionary<T, List<CustomerAction<T, object>>>();

        /// <summary>
        /// Subscribing the same handler twice to one key keeps one subscription.
        /// </summary>
        public void Subscribe(T key, CustomerAction<T, object> handler)
        {
            List<CustomerAction<T, object>> list;
            if (!handlers.TryGetValue(key, out list))
            {
                list = new List<CustomerAction<T, object>>();
                handlers.Add(key, list);
            }
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }

        public void Unsubscribe(T key, CustomerAction<T, object> handler)
        {
            List<CustomerAction<T, object>> list;
            if (handlers.TryGetValue(key, out list))
            {
                list.Remove(handler);
            }
        }

        public void Notify(T key, object param)
        {
            List<CustomerAction<T, object>> list;
            if (!handlers.TryGetValue(key, out list) || list.Count == 0)
            {
                return;
            }
            CustomerAction<T, object>[] current = list.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                if (list.Contains(current[i]))
                {
                    current[i](key, param);
                }
            }
        }
    }

    /// <summary>
    /// The one bus between the game core, the screens and the MVC layer, keyed by message name.
    /// </summary>
    public class GlobalMessageRouter : MessageRouter<string>
    {
        private static readonly GlobalMessageRouter instance = new GlobalMessageRouter();

        public static GlobalMessageRouter Instance
        {
            get { return instance; }
        }
    }

    /// <summary>
    /// Core message keys that XApplication turns into notifications; each value equals the literal
    /// key the senders use.
    /// </summary>
    public static class EventDefine
    {
        public const string Player_Hp_Change_G = "Player_Hp_Change_G";
        public const string Player_Coin_Change_G = "Player_Coin_Change_G";
        public const string PlayerHitRedSoul_G = "PlayerHitRedSoul_G";
        public const string PlayerHitBlueSoul_G = "PlayerHitBlueSoul_G";
        public const string EnterBattleScene_G = "EnterBattleScene_G";
        public const string UseSymbol_G = "UseSymbol_G";
        public const string Quit_Scene_G = "Quit_Scene_G";
        public const string AddNPC_G = "AddNPC_G";
        public const string KillNPCAward_G = "KillNPCAward_G";
    }

    /// <summary>
    /// The same keys under the name the battle code uses.
    /// </summary>
    public static class MessageRouterKey
    {
        public const string Game_Over_G = "Game_Over_G";
        public const string NPCDie_G = "NPCDie_G";
        public const string Player_Hp_Change_G = EventDefine.Player_Hp_Change_G;
    }
}
