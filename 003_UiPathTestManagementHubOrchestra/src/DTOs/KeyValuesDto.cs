/*
 * Holds a dictionary as two parallel string arrays and rebuilds it on demand, pairing each key
 * with the value at the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TestManagementHub.Orchestrator.Api.DTOs
{
    /// <summary>
    /// Class that helps serialize and deserialize more easily a dictionary.
    /// </summary>
    public class KeyValuesDto
    {
        public string[] Keys { get; set; }

        public string[] Values { get; set; }

        public Dictionary<string, string> AsDictionary()
        {
            if (Keys == null || Values == null)
            {
                throw new ArgumentNullException();
            }

            if (Keys.Length != Values.Length)
            {
                throw new ArgumentException();
            }

            // Keys[i] maps to Values[i]; a repeated key makes ToDictionary throw an
            // ArgumentException.
            return Enumerable.Range(0, Keys.Length).ToDictionary(i => Keys[i], i => Values[i]);
        }
    }
}
