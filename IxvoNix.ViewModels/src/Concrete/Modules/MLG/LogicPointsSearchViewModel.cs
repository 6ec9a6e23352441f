/*
 * Lets the user pick input logic points not yet stored on a device and add copies of them to it.
 * The constructor builds a candidate pool from the parent's input definitions minus those already
 * in the device's list, compared with LogicPointDefinitionComparer. Each change of SearchText
 * filters that pool into SearchResults. AddLogicPointsCommand removes chosen points from the pool
 * and the results and appends clones to the device, unless a point with the same name is already
 * there.
 */
using System.Collections.Generic;
using System.Linq;

using Common.Library;

using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
	public class LogicPointsSearchViewModel : ViewModelBase
	{
		private SafeObservableCollection<LogicPointDefinition> searchResults;
		public SafeObservableCollection<LogicPointDefinition> SearchResults
		{
			get
			{
				return searchResults;
			}
			set
			{
				SetProperty(ref searchResults, value);
			}
		}

		private string searchText = "";
		public string SearchText
		{
			get
			{
				return searchText;
			}
			set
			{
				SetProperty(ref searchText, value);
				SearchForLogicPointWithText();
			}
		}

		public ParameterizedRelayCommand<IEnumerable<LogicPointDefinition>> AddLogicPointsCommand { get; private set; }
		private MLGBase _parent;
		/// <summary>
		/// All input points that are NOT already saved for this device 
		/// </summary>
		private List<LogicPointDefinition> _points;

		public LogicPointsSearchViewModel(LogicPointsMLGViewModel parent)
		{
			// The parent's ConfObj must be an MLGBase; otherwise _parent is null and the next line
			// throws.
			_parent = parent.ConfObj as MLGBase;
			IEqualityComparer<LogicPointDefinition> comparer = new LogicPointDefinitionComparer();
			_points = parent.LogicPointDefinitionsInputs.Except(_parent.LogicPointDefinitions, comparer).ToList();
			AddLogicPointsCommand = new ParameterizedRelayCommand<IEnumerable<LogicPointDefinition>>(AddPoints, null);
			SearchResults = new SafeObservableCollection<LogicPointDefinition>();
			SearchForLogicPointWithText();
		}

		/// <summary>
		/// Empty or null text shows the whole pool by replacing the collection. Otherwise a point
		/// matches when its number starts with the text, or its description or name contains it
		/// ignoring case. For example, "12" matches number 120 but not 312.
		/// </summary>
		private void SearchForLogicPointWithText()
		{
			SearchResults.Clear();
			if (string.IsNullOrEmpty(this.SearchText))
			{
				SearchResults = new SafeObservableCollection<LogicPointDefinition>(_points);
				return;
			}
			foreach (var point in _points)
			{
				if (SearchNumber(point, this.SearchText) || SearchDescription(point, this.SearchText) || SearchName(point, this.SearchText))
				{
					SearchResults.Add(point);
				}
			}
		}

		/// <summary>
		/// A null entry ends the loop and leaves any later points untouched. A point whose name is
		/// already on the device still leaves the pool and the results but is not added a second
		/// time.
		/// </summary>
		private void AddPoints(IEnumerable<LogicPointDefinition> pointsToAdd)
		{
			foreach (var point in pointsToAdd)
			{
				if (point == null)
					return;
				_points.Remove(point);
				SearchResults.Remove(point);
				if (!IsPointAlreadyInUse(point))
				{
					var pointToAdd = point.Clone();
					_parent.LogicPointDefinitions.Add(pointToAdd);
				}
			}
		}

		private bool SearchNumber(LogicPointDefinition point, string text)
		{
			return point.Number.ToString().StartsWith(text);
		}
		private bool SearchDescription(LogicPointDefinition point, string text)
		{
			return point.Description.ToLower().Contains(text.ToLower());
		}
		private bool SearchName(LogicPointDefinition point, string text)
		{
			return point.Name.ToLower().Contains(text.ToLower());
		}

		/// <summary>
		/// The name match is case-sensitive, so "In1" and "in1" count as different points.
		/// </summary>
		private bool IsPointAlreadyInUse(LogicPointDefinition point)
		{
			return _parent.LogicPointDefinitions.Any(x => string.Compare(x.Name, point.Name) == 0);
		}

	}
}
