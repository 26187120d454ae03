/*
 * Builds messaging-system instances from media and serializer factories that the composition
 * container discovers and injects. MediaFactories and SerializerFactories are filled by
 * composition, so GetInstance and the type-listing methods need the container to have composed
 * this object first. GetInstance picks one media factory and one serializer factory by
 * case-insensitive metadata name, or takes the first import when the name is blank. It then
 * creates a media module whose gender comes from the requested instance type, creates a
 * serializer, and wraps both in a UniversalMessagingSystem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Torvitec.Communication.Media;
using Torvitec.Communication.Serialization;

namespace Torvitec.Communication.Ums
{
    [Export(typeof(IUmsFactory))]
    public class UmsFactory : IUmsFactory
    {
        #region Members

        #region Private Members

        /// <summary>
        /// Lazy wrappers let the metadata be read by name without building a factory; a factory is
        /// only created when its Value is read.
        /// </summary>
        [ImportMany(typeof(IUmsMediaFactory))]
        private Lazy<IUmsMediaFactory, IUmsMediaFactoryMetadata>[] MediaFactories { get; set; }

        [ImportMany(typeof(IUmsSerializerFactory))]
        private Lazy<IUmsSerializerFactory, IUmsSerializerFactoryMetadata>[] SerializerFactories { get; set; }

        /// <summary>
        /// Translates the public instance type into the gender enum the media factories take;
        /// filled once per factory by the constructor.
        /// </summary>
        private Dictionary<UmsInstanceType, UmsGenderType> _typeMap = new Dictionary<UmsInstanceType, UmsGenderType>();

        #endregion

        #endregion

        #region Constructors

        public UmsFactory()
        {
            FillTypeMap();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Blank media and serializer types make the lookups fall back to the first import of each
        /// kind.
        /// </summary>
        public IUms GetInstance(string name, string hostName, string hostPort, UmsInstanceType instanceType)
        {
            return GetInstance(name, hostName, hostPort, instanceType, string.Empty, string.Empty);
        }

        public IUms GetInstance(string name, string hostName, string hostPort, UmsInstanceType instanceType, string mediaType)
        {
            return GetInstance(name, hostName, hostPort, instanceType, mediaType, string.Empty);
        }

        /// <summary>
        /// Order matters: both factories are resolved before anything is created, so an unknown
        /// serializer name throws before a media module is opened or built.
        /// </summary>
        public IUms GetInstance(string name, string hostName, string hostPort, UmsInstanceType instanceType, string mediaType, string serializerType)
        {
            var media = GetMediaModule(mediaType);

            if (media == null)
            {
                throw new ArgumentOutOfRangeException("mediaType", "Invalid media type attempted");
            }

            var serializer = GetSerializer(serializerType);

            if (serializer == null)
            {
                throw new ArgumentOutOfRangeException("serializerType", "Invalid serializer type attempted");
            }

            // The dictionary indexer throws KeyNotFoundException for any instance type other than
            // Client or Server, since only those two are mapped.
            var createdModule = media.Create(hostName, hostPort, _typeMap[instanceType]);

            if (createdModule == null)
            {
                throw new ArgumentOutOfRangeException("hostName", "Invalid media setup attempted");
            }

            var createdSerializer = serializer.Create();

            if (createdSerializer == null)
            {
                throw new ArgumentOutOfRangeException("serializerType", "Invalid serializer setup attempted");
            }

            // The new system takes over the created module and serializer and subscribes to their
            // events.
            return new UniversalMessagingSystem(name, createdModule, createdSerializer);
        }

        #endregion

        #region Private Methods

        #region Helpers

        private IUmsMediaFactory GetMediaModule(string mediaType)
        {
            Lazy<IUmsMediaFactory, IUmsMediaFactoryMetadata> retVal;

            // Null, empty or whitespace-only names all select whichever factory the container
            // placed first in the array.
            if (string.IsNullOrWhiteSpace(mediaType))
            {
                retVal = MediaFactories.FirstOrDefault();
            }
            else
            {
                // Matching ignores case, so a request for "Tcp" selects a factory whose metadata
                // says "TCP"; when several match, the first wins.
                retVal =
                    MediaFactories.Where(m => m.Metadata.MediaType.Equals(mediaType, StringComparison.OrdinalIgnoreCase))
                                  .FirstOrDefault();
            }

            // No imports at all, or no name match, both end up here and throw.
            if (retVal == null)
            {
                throw new ArgumentOutOfRangeException("mediaType", "Could not find media type");
            }

            // Reading Value creates the factory on first use; later calls reuse the same instance.
            return retVal.Value;
        }
        private IUmsSerializerFactory GetSerializer(string serializerType)
        {
            Lazy<IUmsSerializerFactory, IUmsSerializerFactoryMetadata> retVal;

            // Same selection rules as GetMediaModule, applied to serializer metadata.
            if (string.IsNullOrWhiteSpace(serializerType))
            {
                retVal = SerializerFactories.FirstOrDefault();
            }
            else
            {
                retVal = SerializerFactories.Where(s => s.Metadata.SerializerType.Equals(serializerType, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }

            if (retVal == null)
            {
                throw new ArgumentOutOfRangeException("serializerType", "Could not find serializer");
            }

            return retVal.Value;
        }

        private void FillTypeMap()
        {
            _typeMap[UmsInstanceType.Client] = UmsGenderType.Client;
            _typeMap[UmsInstanceType.Server] = UmsGenderType.Server;
        }

        private ReadOnlyCollection<string> _mediaFactoryTypes;
        /// <summary>
        /// Builds the name list on the first call and caches it read-only, so factories the
        /// container adds later are not reflected; building it reads metadata only and creates no
        /// factories.
        /// </summary>
        public IEnumerable<string> GetMediaTypes()
        {
            if (_mediaFactoryTypes == null)
            {
                var mediaFactoryTypes = new List<string>();
                foreach (var media in MediaFactories)
                {
                    mediaFactoryTypes.Add(media.Metadata.MediaType);
                }
                _mediaFactoryTypes = new ReadOnlyCollection<string>(mediaFactoryTypes);
            }
            return _mediaFactoryTypes;
        }

        private ReadOnlyCollection<string> _serializerFactoryTypes;
        /// <summary>
        /// Same caching as GetMediaTypes: one read-only snapshot of serializer metadata names,
        /// built on the first call.
        /// </summary>
        public IEnumerable<string> GetSerializerTypes()
        {
            if (_serializerFactoryTypes == null)
            {
                var serializerFactoryTypes = new List<string>();
                foreach (var serializer in SerializerFactories)
                {
                    serializerFactoryTypes.Add(serializer.Metadata.SerializerType);
                }
                _serializerFactoryTypes = new ReadOnlyCollection<string>(serializerFactoryTypes);
            }
            return _serializerFactoryTypes;
        }

        #endregion

        #endregion
    }
}
