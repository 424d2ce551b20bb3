/*
 * Abstract base for disposable IO-Link objects that keeps a tracer for subclasses and runs the
 * dispose pattern: the public Dispose calls the subclass's Dispose(true) at most once, and the
 * finalizer calls Dispose(false).
 */
using System;
using System.Runtime.InteropServices;

using CWGenericBase;

namespace CWIoLinkCommunication
{
	/// <summary>
	/// Dispose-Baseclass
	/// </summary>
    [ComVisible(false)]
    public abstract class IOLinkBaseClass : IDisposable
	{
		private bool m_Disposed = false;
		private CWTracer m_Tracer;
        //
        public IOLinkBaseClass(CWTracer tracer)
		{
			m_Tracer = tracer;
		}
		//
		~IOLinkBaseClass()
		{
			Dispose(false);
		}
		//
		protected abstract bool Dispose(bool disposing);
        //
		public void Dispose()
		{
			if(!m_Disposed)
			{
				// Finalization is suppressed only when the subclass reports success, but
				// m_Disposed is set either way.
				if(Dispose(true))
				{
					GC.SuppressFinalize(this);
				}
				m_Disposed = true;
			}
		}
		//
		internal bool IsDisposed
		{
			get{return m_Disposed;}
		}
		//
		protected CWTracer Tracer
		{
			get{return m_Tracer;}
		}
	}
}
