/*
 * Caches one TData built from the open model: Instance calls the subclass's Get on first read and
 * keeps the result. The constructor subscribes to the context's open, close and after-save events,
 * which clear the cache so the next read rebuilds it.
 */
using System;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Events;

using System.Runtime.CompilerServices;
namespace LanviRa.Utils
{
	public abstract class SingleInstanceObject<TData> where TData : class
	{	
		private TData m_instance;
		private readonly string m_name;

		protected SingleInstanceObject()
		{
			Context.Opened += Context_Opened;
			Context.Closed += Context_Closed;
			Context.OnAfterSaveKBObject += OnKBObjectSaved;
		}

		public abstract TData Get(KBModel model);
		public TData Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Builds only while a model is open; a null result from Get is not cached, so Get
				// runs again on every read.
				if (m_instance == null && this.Model != null)
				{
					m_instance = this.Get(this.Model);
				}
				return m_instance;
			}
		}
		public KBModel Model
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Context.Model;
			}
		}
		public virtual Type Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return typeof(TData);
			}
		}
		public virtual string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.m_name;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Context_Opened(KBModel Model)
		{
			this.ResetCache();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Context_Closed(KBModel Model)
		{
			this.ResetCache();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void OnKBObjectSaved(KBObjectEventArgs args)
		{
			// Types must match exactly, so saving a subtype of TData leaves the cache alone; a
			// null Name matches any saved name, otherwise names compare case-insensitively.
			if (args.KBObject.GetType() == this.Type)
			{
				if (this.Name == null || string.Compare(this.Name, args.KBObject.Name, true) == 0)
				{
					this.ResetCache();
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResetCache()
		{
			this.m_instance = default(TData);
		}
	}
}
