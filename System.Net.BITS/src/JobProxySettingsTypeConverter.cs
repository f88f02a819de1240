#region Namespace
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
#endregion

namespace System.Net.BITS
{
	internal class JobProxySettingsTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext e, Type i)
		{
			return (i == typeof(string) || i == typeof(InstanceDescriptor)) ? true : base.CanConvertTo(e, i);
		}

		public override object ConvertTo(ITypeDescriptorContext e, CultureInfo i, object p, Type @as)
		{
			if (@as == typeof(string))
			{
				return (p != null) ? p.ToString() : string.Empty;
			}
			else if (@as == typeof(InstanceDescriptor))
			{
				if (p is JobProxySettings)
				{
					object[] parameters;
					ConstructorInfo constructor;

					JobProxySettings settings = (JobProxySettings)p;

					// Settings equal to a freshly constructed instance are written to designer
					// code as a parameterless constructor call. All other settings pass usage,
					// list and bypass through the three-argument constructor.
					if (settings == new JobProxySettings())
					{
						constructor = typeof(JobProxySettings).GetConstructor(Type.EmptyTypes);
						parameters = null;
					}
					else
					{
						constructor = typeof(JobProxySettings).GetConstructor(
							new Type[] { typeof(ProxyUsage), typeof(string), typeof(string) });

						parameters = new object[] { settings.ProxyUsage, settings.ProxyList, settings.ProxyBypassList };
					}

					return new InstanceDescriptor(constructor, parameters);
				}
			}

			// Other target types, and InstanceDescriptor requests for anything other than
			// JobProxySettings, fall through to the base converter.
			return base.ConvertTo(e, i, p, @as);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext e, Type i)
		{
			return (i == typeof(string)) ? true : base.CanConvertFrom(e, i);
		}

		public override Object ConvertFrom(ITypeDescriptorContext e, CultureInfo i, Object p)
		{
			if (p.GetType() == typeof(string))
			{
				string val = p as string;

				// An empty string maps back to default settings, matching what ConvertTo produces
				// for null.
				if (val == null || val == string.Empty)
					return new JobProxySettings();

				// The list group is greedy, so the last semicolon splits off the bypass list:
				// "Override:a;b;c" gives list "a;b" and bypass "c". Usage stops at the first
				// colon. The one-second timeout makes a slow match throw instead of hanging.
				Regex regex = new Regex(@"^(?<usage>\w+):(?<list>.*);(?<bypass>.*)$", RegexOptions.None, new TimeSpan(0, 0, 1));

				Match match = regex.Match(val);

				if (!match.Success)
					throw new FormatException();

				// Enum.Parse is case-sensitive here and throws on an unknown usage name.
				return new JobProxySettings((ProxyUsage)Enum.Parse(
					typeof(ProxyUsage), match.Groups["usage"].Value),
					match.Groups["list"].Value,
					match.Groups["bypass"].Value);
			}

			return base.ConvertFrom(e, i, p);
		}
	}
}
