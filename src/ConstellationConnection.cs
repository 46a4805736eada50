/*
 * Links two stars in one direction with an activation flag, and converts to a serializable form
 * that names each star by its game object name instead of holding references.
 */
using System;
using UnityEngine;

public class ConstellationConnection
{
    public ConstellationStar From;
    public ConstellationStar To;
    public bool Activated;

    public ConstellationConnection(ConstellationStar from, ConstellationStar to, bool activated)
    {
        From = from;
        To = to;
        Activated = activated;
    }

    public ConnectionData GetConnectionData()
    {
        // Names rather than references, so the record can be saved and later matched by name.
        return new ConnectionData(From.gameObject.name, To.gameObject.name, Activated);
    }

    [Serializable]
    public class ConnectionData
    {
        public string From;
        public string To;
        public bool Activated;

        public ConnectionData(string from, string to, bool activated)
        {
            From = from;
            To = to;
            Activated = activated;
        }

        public ConnectionData() { }

        /// <summary>
        /// Copies every field from another record in place.
        /// </summary>
        public void Match(ConnectionData otherConnection)
        {
            From = otherConnection.From;
            To = otherConnection.To;
            Activated = otherConnection.Activated;
        }
    }
}
