/*
 * Base for module strategies that reads and writes a module's labels through a virtual device
 * client, while subclasses handle the main configuration. Both label methods place a module's
 * labels starting at page 2 + OrderNum * LabelCount, so each module's labels follow those of
 * lower-numbered modules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.Bases
{
	public abstract class ModuleVirtualStrategy
	{
		public async virtual Task<List<byte[]>> ConstructLabels(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();

			// For example, OrderNum 3 and LabelCount 4 give pages 14 to 17; a LabelCount of 0
			// returns an empty list.
			var labels_loc = 2 + obj.OrderNum * obj.LabelCount;
			var result = new List<byte[]>();

			for (var i = labels_loc; i < labels_loc + obj.LabelCount; ++i)
			{
				var item = await client.FetchLabel(obj, ct, i);
				result.Add(item);
			}

			return result;
		}

		public async virtual Task<bool> ConstructLabels(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();

			var raw_data = obj.Translate();
			var labels = WriterUtils.GetLabelChanges(obj, raw_data).ToList();

			var labels_loc = 2 + obj.OrderNum * obj.LabelCount;
			foreach (var label in labels)
			{
				// Changed labels carry page numbers relative to the module, so they are shifted
				// here by the module's label offset.
				label.PageNum += labels_loc;
			}

			observer.ResetToConfig(labels.Count);
			foreach (var label in labels)
			{
				// Writing stops at the first failed label and returns false. Labels written before
				// it stay written, and the observer has counted only the successful ones.
				var result = await client.WriteLabel(obj, ct, label);
				if (result == false)
				{
					return false;
				}

				observer.Increment(1);
			}

			return true;
		}

		public abstract Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct);
		public abstract Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct);
	}
}
