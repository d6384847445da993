/*
 * Checks single-instance launching by running the program's entry point on a worker thread while a
 * shared named mutex is either free or held by the test. When the mutex is free, exactly one Form1
 * must appear and the mutex must be free again after Main returns; when the test owns it, no
 * window may appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MyFlashPlayer.Tests
{
    public class ProgramTests
    {
        const string MutexName = "Pelvovan3DPortalFlashPlayer";

        // Runs the program's entry point on an STA thread; every form that its message loop
        // shows is recorded and closed.
        static List<Form> RunMain()
        {
            List<Form> shown = new List<Form>();
            EventHandler closeShownForms = (sender, e) =>
            {
                // The ToList snapshot lets forms close without changing the collection being
                // enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    shown.Add(form);
                    form.Close();
                }
            };
            Thread thread = new Thread(() =>
            {
                Application.Idle += closeShownForms;
                typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
                Application.Idle -= closeShownForms;
            });
            // Windows Forms needs a single-threaded apartment, and the background flag keeps a
            // hung Main from keeping the test process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(30)), "Main did not return");
            return shown;
        }

        [Fact]
        public void FirstLaunchRunsForm1UntilClosedThenFreesTheMutex()
        {
            using (Mutex mutex = new Mutex(false, MutexName))
            {
                List<Form> shown = RunMain();

                Assert.IsType<Form1>(Assert.Single(shown));
                // A zero timeout succeeds only if Main no longer holds the mutex.
                Assert.True(mutex.WaitOne(0, false));
                mutex.ReleaseMutex();
            }
        }

        [Fact]
        public void SecondLaunchOpensNoWindow()
        {
            using (Mutex mutex = new Mutex(false, MutexName))
            {
                // Owning the mutex here makes the launched Main behave as a second launch.
                Assert.True(mutex.WaitOne(0, false));
                try
                {
                    Assert.Empty(RunMain());
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
