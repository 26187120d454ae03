/*
 * Resolves type-name strings to Type objects and remembers both hits and misses. Known types are
 * stored under their full name and their short name. GetExpectedType checks that cache first, then
 * Type.GetType, then every loaded assembly. It records names it cannot resolve so that they are
 * not searched for again. All collections are accessed under _typeDictionaryLock.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace Torvitec.Communication.Ums.Serialization
{
    static class TypeCache
    {
        static object _typeDictionaryLock = new object();
        /// <summary>
        /// Keys are case-sensitive; when two types share a short name, the first one added keeps
        /// the short key.
        /// </summary>
        static Dictionary<string, Type> TypeDictionary = new Dictionary<string, Type>();
        /// <summary>
        /// Names stored here resolve to null for the life of the process, even if a matching
        /// assembly loads later.
        /// </summary>
        static HashSet<string> UnknownTypes = new HashSet<string>();
        static HashSet<Type> KnownTypes = new HashSet<Type>();

        public static void AddKnownType(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            lock (_typeDictionaryLock)
            {
                KnownTypes.Add(type);

                // do not throw an exception if the key already exists
                if (!TypeDictionary.ContainsKey(type.FullName))
                    TypeDictionary.Add(type.FullName, type);

                // do not throw an exception if the key already exists
                if (!TypeDictionary.ContainsKey(type.Name))
                    TypeDictionary.Add(type.Name, type);
            }
        }

        public static Type GetExpectedType(string typeString)
        {
            Type expectedType = null;
            var found = false;

            lock (_typeDictionaryLock)
            {
                // For a name in UnknownTypes, TryGetValue has left expectedType null, so null is
                // returned without a search. A null typeString makes TryGetValue throw
                // ArgumentNullException.
                found = TypeDictionary.TryGetValue(typeString, out expectedType) || UnknownTypes.Contains(typeString);
            }

            // The lock is released during the search, so two threads may look for the same name at
            // once; AddKnownType tolerates the duplicate.
            if (!found)
            {
                // Get the type. If it is in the current assembly, type.Name will suffice
                expectedType = Type.GetType(typeString);

                // otherwise, try searching the currently loaded assemblies
                if (expectedType == null)
                {
                    // Search all loaded assemblies for the type name - gets around Assembly Name not
                    // being specified in XML sent by other processes
                    var assys = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (var assy in assys)
                    {
                        // Case-insensitive lookup that returns null instead of throwing; the first
                        // assembly with a match wins, and the type is cached under both of its
                        // names.
                        expectedType = assy.GetType(typeString, false, true);
                        if (expectedType != null)
                        {
                            AddKnownType(expectedType);
                            break;
                        }
                    }
                }

                // A type found by Type.GetType is returned but not cached, so the next call for
                // that name resolves it again.
                if (expectedType == null)
                {
                    lock (_typeDictionaryLock)
                    {
                        UnknownTypes.Add(typeString);
                    }
                }
            }

            return expectedType;
        }
    }
}
