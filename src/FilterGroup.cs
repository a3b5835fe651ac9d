using System;
using System.Collections.Generic;
#if MAIN
using Gurock.SmartInspect;
using Gurock.SmartInspect.SDK;
#endif

namespace Gurock.SmartInspect.Router {

	public abstract class FilterGroup : IFilter {

		public FilterGroup() {
			m_Filters = new List<IFilter>();
		}
		
		protected IList<IFilter> Filters {
			get {
				return m_Filters;
			}
		}

		public void Add(IFilter filter) {
			if (filter != null) {
				m_Filters.Add(filter);
			}
		}

		public void Remove(IFilter filter) {
			if (filter != null) {
				m_Filters.Remove(filter);
			}
		}

		public abstract Boolean Accepts(IClient client);

        #region Member

        private IList<IFilter> m_Filters;

        #endregion
    }
}
