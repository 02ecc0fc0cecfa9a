/*
 * Suspends, resumes and terminates a process together with its descendants, and copies a file into
 * a backup folder with two small side files next to the copy. Parent-child links come from
 * BuildChildMap, a fresh snapshot of the process list keyed by parent id. Each tree walk keeps its
 * own visited or queued set, so a cycle in parent ids still ends the walk. Every walk skips the
 * current process. TerminateProcessTree suspends the tree first, then takes a new snapshot and
 * kills children before parents. Errors are swallowed: the single-process calls and the terminate
 * call report false, and the other tree calls return nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace App.Alerts;
static class ProcessTreeTools
{
	// Read once: every walk compares each process it visits against this process.
	private static readonly int CurrentProcessId = Process.GetCurrentProcess().Id;

	/// <summary>
	/// Returns true only when NtSuspendProcess reports status 0. A process that cannot be found or
	/// opened, or any exception, gives false.
	/// </summary>
	internal static bool TrySuspendProcess(int processId)
	{
		try
		{
			using global::System.Diagnostics.Process process = global::System.Diagnostics.Process.GetProcessById(processId);
			global::Microsoft.Win32.SafeHandles.SafeProcessHandle safeHandle = process.SafeHandle;
			bool refAdded = false;
			try
			{
				// DangerousAddRef keeps the SafeHandle from being closed while the raw handle is
				// in use. refAdded records whether the add succeeded, so the release in finally
				// runs only after a successful add.
				safeHandle.DangerousAddRef(ref refAdded);
				IntPtr processHandle = safeHandle.DangerousGetHandle();
				return NativeMethods.NtSuspendProcess(processHandle) == 0U;
			}
			finally
			{
				if (refAdded)
				{
					safeHandle.DangerousRelease();
				}
			}
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Works the same way as TrySuspendProcess but calls NtResumeProcess. It uses the same status-0
	/// rule and the same handle ref-counting.
	/// </summary>
	internal static bool TryResumeProcess(int processId)
	{
		try
		{
			using global::System.Diagnostics.Process process = global::System.Diagnostics.Process.GetProcessById(processId);
			global::Microsoft.Win32.SafeHandles.SafeProcessHandle safeHandle = process.SafeHandle;
			bool refAdded = false;
			try
			{
				safeHandle.DangerousAddRef(ref refAdded);
				IntPtr processHandle = safeHandle.DangerousGetHandle();
				return NativeMethods.NtResumeProcess(processHandle) == 0U;
			}
			finally
			{
				if (refAdded)
				{
					safeHandle.DangerousRelease();
				}
			}
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Suspends the root first. It then repeats descendant passes over fresh snapshots, 25 ms
	/// apart, until a pass suspends nothing new or seven passes have run. Example: passes that add
	/// 3, then 1, then 0 processes stop after the third pass. A root equal to the current process
	/// does nothing.
	/// </summary>
	internal static void SuspendProcessTree(int processId)
	{
		if (processId == CurrentProcessId)
		{
			return;
		}

		try
		{
			// The set lasts across all rounds, so a process that shows up again in a later
			// snapshot is not suspended a second time.
			HashSet<int> suspended = new();
			if (suspended.Add(processId))
			{
				TrySuspendProcess(processId);
			}

			int rounds = 0;
			int newlySuspended;
			do
			{
				Thread.Sleep(25);
				Dictionary<int, List<int>> childMap = BuildChildMap();
				int countBefore = suspended.Count;
				SuspendDescendants(processId, childMap, suspended);
				// The growth of the set measures this round's work, and zero ends the loop early.
				newlySuspended = suspended.Count - countBefore;
				rounds++;
			} while (newlySuspended > 0 && rounds < 7);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Breadth-first walk over one snapshot. The set stops a process from being suspended twice
	/// across rounds. Children already in the set are still queued so their own descendants are
	/// reached, but each id is queued once per walk, so a parent-ID cycle ends it.
	/// </summary>
	private static void SuspendDescendants(int rootId, Dictionary<int, List<int>> childMap, HashSet<int> suspended)
	{
		Queue<int> pending = new();
		HashSet<int> queued = new() { rootId };
		pending.Enqueue(rootId);

		while (pending.Count > 0)
		{
			int currentId = pending.Dequeue();
			if (!childMap.TryGetValue(currentId, out List<int>? children))
			{
				continue;
			}

			foreach (int childId in children)
			{
				if (queued.Add(childId))
				{
					pending.Enqueue(childId);
				}
				// The current process is still queued above, so its children are reached, but the
				// process itself is never suspended.
				if (childId != CurrentProcessId && suspended.Add(childId))
				{
					TrySuspendProcess(childId);
				}
			}
		}
	}

	/// <summary>
	/// Suspends the tree, waits 50 ms, then rebuilds the child map and terminates depth-first.
	/// Returns false if any termination failed or an exception escaped.
	/// </summary>
	internal static bool TerminateProcessTree(int processId)
	{
		try
		{
			SuspendProcessTree(processId);
			Thread.Sleep(50);
			Dictionary<int, List<int>> childMap = BuildChildMap();
			HashSet<int> visited = new();
			bool allTerminated = true;
			TerminateTree(processId, childMap, visited, ref allTerminated);
			return allTerminated;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Resumes the process and each descendant found in the current snapshot, parents before
	/// children. The current process is skipped and errors are ignored.
	/// </summary>
	internal static void RecordProcessTree(int processId)
	{
		try
		{
			Dictionary<int, List<int>> childMap = BuildChildMap();
			HashSet<int> visited = new();
			ResumeTree(processId, childMap, visited);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Copies the source into backupDirectory under a local-time prefix with millisecond precision,
	/// so a copy of report.docx made at 14:03:07.125 is named
	/// &lt;yyyyMMdd&gt;_140307_125_report.docx. A file with the same name is overwritten. A blank
	/// or missing source returns false without creating the directory.
	/// </summary>
	internal static bool BackupFile(string sourcePath, string backupDirectory)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath))
			{
				return false;
			}

			Directory.CreateDirectory(backupDirectory);
			string backupPath = Path.Combine(backupDirectory, $"{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Path.GetFileName(sourcePath)}");
			File.Copy(sourcePath, backupPath, true);
			// A failed marker write is swallowed inside WriteMarker and does not change the
			// result. A failed write of the note file below does return false.
			WriteMarker(backupPath);
			string notePath = backupPath + ".kill";
			File.WriteAllText(notePath, $"Source process: {sourcePath}{Environment.NewLine}Modified: {DateTime.Now}{Environment.NewLine}Forensic copy created by RansomGuard.");
			return true;
		}
		catch
		{
			return false;
		}
	}

	private static void WriteMarker(string path)
	{
		try
		{
			File.WriteAllText(path + ".rh", "RansomGuard nuclear mode");
		}
		catch
		{
		}
	}

	/// <summary>
	/// Maps each parent id to the ids of its children from one snapshot of the process list. If the
	/// snapshot or the first entry fails, the map is empty, and each tree walk then touches only
	/// its root. An exception partway through keeps the entries gathered so far.
	/// </summary>
	private static Dictionary<int, List<int>> BuildChildMap()
	{
		Dictionary<int, List<int>> childMap = new();
		IntPtr snapshot = IntPtr.Zero;

		try
		{
			snapshot = NativeMethods.CreateToolhelp32Snapshot(2U, 0U);
			if (snapshot == IntPtr.Zero || snapshot == NativeMethods.HwndTopmost)
			{
				return childMap;
			}

			// Process32First needs Size set to the marshalled struct size before the first call.
			NativeMethods.ProcessEntry entry = new()
			{
				Size = (uint)Marshal.SizeOf<NativeMethods.ProcessEntry>()
			};

			if (!NativeMethods.Process32First(snapshot, ref entry))
			{
				return childMap;
			}

			do
			{
				int childId = (int)entry.ProcessId;
				int parentId = (int)entry.ParentProcessId;
				if (!childMap.TryGetValue(parentId, out var children))
				{
					childMap[parentId] = children = new List<int>();
				}

				children.Add(childId);
			}
			while (NativeMethods.Process32Next(snapshot, ref entry));
		}
		catch
		{
		}
		finally
		{
			// Closes the snapshot only when it passed the same validity test used after creation.
			if (snapshot != IntPtr.Zero && snapshot != NativeMethods.HwndTopmost)
			{
				NativeMethods.CloseHandle(snapshot);
			}
		}

		return childMap;
	}

	/// <summary>
	/// Pre-order walk, so a parent is resumed before its children. The visited set stops repeats
	/// and cycles.
	/// </summary>
	private static void ResumeTree(int processId, Dictionary<int, List<int>> childMap, HashSet<int> visited)
	{
		if (!visited.Add(processId))
		{
			return;
		}

		if (processId != CurrentProcessId)
		{
			TryResumeProcess(processId);
		}

		if (!childMap.TryGetValue(processId, out List<int>? children))
		{
			return;
		}

		foreach (int childId in children)
		{
			ResumeTree(childId, childMap, visited);
		}
	}

	/// <summary>
	/// Post-order walk, so children are terminated before their parent. A failure clears
	/// allTerminated but the walk carries on.
	/// </summary>
	private static void TerminateTree(int processId, Dictionary<int, List<int>> childMap, HashSet<int> visited, ref bool allTerminated)
	{
		if (!visited.Add(processId))
		{
			return;
		}

		if (childMap.TryGetValue(processId, out List<int>? children))
		{
			foreach (int childId in children)
			{
				TerminateTree(childId, childMap, visited, ref allTerminated);
			}
		}

		if (processId == CurrentProcessId)
		{
			return;
		}

		if (!TryTerminateProcess(processId))
		{
			allTerminated = false;
		}
	}

	/// <summary>
	/// Opens the process with terminate rights only and ends it with exit code 1. A zero handle
	/// returns false, and a valid handle is closed on every path.
	/// </summary>
	private static bool TryTerminateProcess(int processId)
	{
		IntPtr processHandle = IntPtr.Zero;

		try
		{
			processHandle = NativeMethods.OpenProcess(NativeMethods.ProcessAccessFlags.Terminate, false, processId);
			return processHandle != IntPtr.Zero && NativeMethods.TerminateProcess(processHandle, 1U);
		}
		catch
		{
			return false;
		}
		finally
		{
			if (processHandle != IntPtr.Zero && processHandle != NativeMethods.HwndTopmost)
			{
				NativeMethods.CloseHandle(processHandle);
			}
		}
	}
}
