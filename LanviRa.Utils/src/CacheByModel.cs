/*
 * Lazily computes one value per model and keeps it in ModelCache under the subclass's CacheKey.
 * GetValue calls Create only when ModelCache reports no entry, stores the result, then reads it
 * back from the cache. SetValue overwrites the entry, and Reset clears it so that the next
 * GetValue runs Create again.
 */
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;

namespace LanviRa.Utils
{
	public abstract class CacheByModel<TData>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected CacheByModel()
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
			if (!ModelCache.IsCached(model, this.CacheKey))
			{
				// Whatever Create returns is stored, including the default value returned by the
				// base implementation.
				ModelCache.SetValue<TData>(model, this.CacheKey, this.Create(model));
			}
			return ModelCache.GetValue<TData>(model, this.CacheKey);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetValue(KBModel model, TData value)
		{
			ModelCache.SetValue<TData>(model, this.CacheKey, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset(KBModel model)
		{
			ModelCache.ResetValue(model, this.CacheKey);
		}
	}
}
