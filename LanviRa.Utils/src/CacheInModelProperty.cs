/*
 * Lazily computes one value per model and keeps it as a property on the model itself, keyed by the
 * subclass's CacheKey. GetValue reads the property and calls Create when the property holds the
 * default value. It stores only results that are not default, through SetValue.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;

namespace LanviRa.Utils
{
	public abstract class CacheInModelProperty<TData>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected CacheInModelProperty()
		{
		}

		public abstract string CacheKey { get; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual TData Create(KBModel model)
		{
			return default(TData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TData GetValue(KBModel model)
		{
			// The lock is a static field of the generic class, so one lock is shared by every
			// subclass with the same TData, across all models.
			lock (CacheInModelProperty<TData>._creation_lock)
			{
				TData tdata = model.GetPropertyValue<TData>(this.CacheKey);
				// A stored default value (null, 0, false) counts as missing, so for such values
				// Create runs on every call.
				if (EqualityComparer<TData>.Default.Equals(tdata, default(TData)))
				{
					tdata = this.Create(model);
					if (!EqualityComparer<TData>.Default.Equals(tdata, default(TData)))
					{
						this.SetValue(model, tdata);
					}
				}
				return tdata;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetValue(KBModel model, TData value)
		{
			model.SilentSetPropertyValue(this.CacheKey, value);
		}

		private static readonly object _creation_lock = new object();
	}
}
