/*
 * Exported to MEF as the serializer factory for the "Fusion" serializer type, and Create hands out
 * a new FusionSerializer on each call. Once MEF has satisfied its imports, the factory registers
 * every type from every assembly loaded at that moment in TypeCache.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Torvitec.Communication.Serialization;
using Torvitec.Logging;

namespace Torvitec.Communication.Ums.Serialization
{

	[ExportSerializerFactory(SerializerType = "Fusion")]
	public class FusionSerializerFactory : IUmsSerializerFactory, IPartImportsSatisfiedNotification
	{
		public IUmsSerializer Create()
		{
			return new FusionSerializer();
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void OnImportsSatisfied()
		{
			try
			{
				// Assemblies loaded later are not scanned here; TypeCache.GetExpectedType searches
				// for those on demand.
				var assys = AppDomain.CurrentDomain.GetAssemblies();
				foreach (var assy in assys)
				{
					// Nested try blocks mean that a failing assembly or type, for example one
					// whose GetTypes throws ReflectionTypeLoadException, is only skipped with a
					// warning.
					try
					{
						var types = assy.GetTypes();
						foreach (var type in types)
						{
							try
							{
								TypeCache.AddKnownType(type);
							}
							catch (Exception e)
							{
								_logger.WarnException(e, "Error adding known type to cache");
							}
						}
					}
					catch (Exception e)
					{
						_logger.WarnException(e, "Error getting types from assembly");
					}
				}
			}
			catch (Exception e)
			{
				_logger.WarnException(e, "Error filling type cache");
			}
		}

		/// <summary>
		/// Keeps _logger in step with FusionLogManager.Changed; the returned value is the field's
		/// own value at the time of the call.
		/// </summary>
		static private ILogger GetLogger()
		{
			FusionLogManager.Changed += l =>
			{
				_logger = l.GetLogger();
			};

			return _logger;
		}

		private static ILogger _logger = GetLogger();
	}

}
