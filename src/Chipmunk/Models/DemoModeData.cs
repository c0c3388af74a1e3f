/*
 * Produces a scripted set of three student bus ETAs for demo mode, replaying a fixed five-minute
 * animation instead of reading live data. GetDemoStudentETAs picks one of two hard-coded data sets
 * by comparing XamSettings.QuickCode.Value with "Demo". It then uses the shared timestamp
 * App.lastDemoETAReset to decide whether to build fresh StudentETA objects or to move the existing
 * ones held in App.studentETAs. When it moves them, it picks a 15-second window from the time
 * since the last rebuild and overwrites bus coordinates, path and (in some windows) heading for
 * the moving students. The result is sorted by ExpectedArrival before return, and App.studentETAs
 * is emptied on every call, so step-by-step movement depends on that collection holding the
 * returned objects again by the next call.
 */
namespace Chipmunk.Models;

/// <summary>
/// Holds no fields of its own; all demo progress sits in App.lastDemoETAReset and App.studentETAs,
/// so every caller in the app advances along one shared timeline, and a call made from one place
/// moves the buses that another place reads.
/// </summary>
class DemoModeData
{
	/// <summary>
	/// Builds or advances the scripted students and returns them in a new list sorted by
	/// ExpectedArrival. After a continuation call, the objects in that list are the same instances
	/// App.studentETAs held on entry, so anything keeping a reference to them sees them change on
	/// later calls. The method reads the clock once and branches only on the time since the last
	/// rebuild.
	/// </summary>
	static public List<StudentETA> GetDemoStudentETAs()
	{
		// Collects the students for this call: either three freshly built objects in a rebuild
		// branch, or the objects copied from App.studentETAs in a continuation branch.
		List<StudentETA> results = new ();
            
		// Read once so that the window test, PlannedArrival and every BusPath timestamp come from
		// the same instant; separate DateTime.Now reads could put a path time and the window
		// choice on opposite sides of a 15-second boundary. This is local time, so a
		// daylight-saving shift acts like a clock jump: a jump back is caught by the guard below,
		// and a jump forward makes elapsed exceed five minutes and forces a rebuild.
		DateTime now = DateTime.Now;

		// Guards against the clock moving backwards. Example: lastDemoETAReset is 09:00:00 but now
		// reads 08:55:00; elapsed would be -300 s, no window would match, and the five-minute
		// expiry test would stay false until after 09:05:00, freezing the demo. Replacing the
		// stamp with the sentinel makes the rebuild test below pass on this same call.
		if(App.lastDemoETAReset > now) //force reset if last reset is in the future
		{
			// new DateTime() is DateTime.MinValue, the never-started sentinel that both rebuild
			// tests compare against.
			App.lastDemoETAReset = new DateTime(); //new value
		}

		// Selects the data set: "Demo" in any letter case (demo, DEMO) picks the first set, and
		// every other code, empty text included, picks the second. Equals is called on
		// QuickCode.Value itself, so that value must not be null here. Switching codes mid-cycle
		// does not rebuild, because the stamp is shared; the other set's continuation runs
		// instead, and since each set matches only its own student names, objects left from the
		// other set are not moved until the five minutes expire.
		if (XamSettings.QuickCode.Value.Equals("Demo", StringComparison.OrdinalIgnoreCase))
		{
			// Rebuilds when the demo has never started (sentinel) or when more than five minutes
			// have passed. The comparison is strict: with a stamp of 08:00:00, a call at exactly
			// 08:05:00 still continues with elapsed 300 s, while one at 08:05:00.001 rebuilds. So
			// whenever the continuation branch runs, elapsed lies between 0 and 300 s inclusive.
			if (App.lastDemoETAReset == new DateTime() || App.lastDemoETAReset + new TimeSpan(0, 5, 0) < now)
			{
				results.Clear();
				// Stamped before the objects are built, so the next call measures elapsed time
				// from the moment these positions were created. PlannedArrival and the BusPath
				// times below use the same now: students built at 08:00:00 are planned for
				// 08:05:00, 08:20:00 and 08:25:00.
				App.lastDemoETAReset = now;
				// The moving student with a drawn path. Its ten BusPath points run from five
				// minutes before now to one second before it, and the last point equals
				// BusLatitude/BusLongitude (43.573452, -79.73884), so the trail ends at the bus
				// marker. StudentGuid and StopGuid are fixed literals that the second data set
				// reuses, so an id alone does not show which set an object came from.
				// PlannedArrival is now plus five minutes with SecondsDifferentFromPlanned 0, and
				// all three students of this set share the same stop coordinates.
				results.Add(new StudentETA() { StudentGuid = Guid.Parse("AFBC0327-F670-E911-96A4-00155D1D7170"), StopGuid = Guid.Parse("BFBC0327-F670-E911-96A4-00155D1D7170"), StudentName = "Albert Smith", PlannedArrival = now + new TimeSpan(0,5,0), SecondsDifferentFromPlanned = 0.0, ETAUnavailableMessage = "", BusLatitude = 43.573452, BusLongitude = -79.73884, BusHeading = 30.0f, StopLatitude = 43.575714, StopLongitude = -79.722065, SchoolStopDescription = "West Heights Elementary", SchoolStopServicedText = "Not serviced yet",
					BusPath = new List<BusPathPoint>
					{
						new BusPathPoint(now - new TimeSpan(0,5,0),43.56128826796905,-79.73308391722341),
						new BusPathPoint(now - new TimeSpan(0,4,30),43.56301418629737,-79.73110981154879),
						new BusPathPoint(now - new TimeSpan(0,4,0),43.565393073757946,-79.73443575045712),
						new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
						new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
						new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
						new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
						new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
						new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
						new BusPathPoint(now - new TimeSpan(0,0,1),43.573452,-79.73884),
					}
				});
				// Second student: a bus far from the stop (43.528593, -79.664756), heading -1,
				// planned twenty minutes out, and no BusPath in the initializer. Later windows
				// overwrite only this student's latitude and longitude, so the heading and planned
				// time set here last the whole five-minute cycle.
				results.Add(new StudentETA() { StudentGuid = Guid.Parse("AFBC0325-F670-E911-96A4-00155D1D7170"), StopGuid = Guid.Parse("BFBC0325-F670-E911-96A4-00155D1D7170"), StudentName = "Rebecca Smith", PlannedArrival = now + new TimeSpan(0, 20, 0), SecondsDifferentFromPlanned = 0.0, ETAUnavailableMessage = "", BusLatitude = 43.528593, BusLongitude = -79.664756, BusHeading = -1, StopLatitude = 43.575714, StopLongitude = -79.722065, SchoolStopDescription = "Central High School", SchoolStopServicedText = "Not serviced yet" });
				// Third student stays frozen for the cycle. ETAUnavailableMessage is "Bus not
				// reporting", the bus coordinates equal the stop coordinates, and no continuation
				// window tests for this name, so nothing set here changes until the next rebuild.
				results.Add(new StudentETA() { StudentGuid = Guid.Parse("AFBC0326-F670-E911-96A4-00155D1D7170"), StopGuid = Guid.Parse("BFBC0326-F670-E911-96A4-00155D1D7170"), StudentName = "Nick Smith", PlannedArrival = now + new TimeSpan(0, 25, 0), SecondsDifferentFromPlanned = 0.0, ETAUnavailableMessage = "Bus not reporting",  BusLatitude = 43.575714, BusLongitude = -79.722065, BusHeading = -1, StopLatitude = 43.575714, StopLongitude = -79.722065, SchoolStopDescription = "Southwood Middle School", SchoolStopServicedText = "Not serviced yet" });
			}
			else // keep reporting results for another 5 minutes
			{
				// Continues the running demo by taking the objects left in App.studentETAs.
				// Cast<StudentETA> throws InvalidCastException if any element is of another type.
				// Because the elements are references, the assignments in the windows below change
				// those same objects. If the collection is empty here, every loop finds nothing
				// and this call returns an empty list; the students come back only at the next
				// rebuild.
				results.AddRange(App.studentETAs.Cast<StudentETA>());
				// TotalSeconds is a double, so fractions count: 29.999 s still falls in the 15–30
				// window, and 30.0 s falls in the next one. Here the value lies between 0 and 300.
				TimeSpan elapsed = now - App.lastDemoETAReset;
				// During the first 15 seconds nothing is rewritten, so the objects report either
				// their rebuild values or whatever an earlier call left in them.
				if (elapsed.TotalSeconds >= 15.0)
				{
					// Windows are 15 seconds wide and half-open, [15,30), [30,45) and so on,
					// tested in ascending order so the first true test wins; the last numbered
					// window is closed at 300. Each window overwrites the moving bus's latitude,
					// longitude and BusPath in full, so those values do not depend on which
					// earlier windows a call reached. Heading is written only in some windows and
					// carries over from the last one a call actually hit. Example: elapsed 22.4 s
					// lands here.
					if (elapsed.TotalSeconds < 30.0)
					{
						// Students are picked by exact, case-sensitive StudentName comparison, so
						// a name changed in the rebuild step must also be changed in every window;
						// otherwise that student stops moving.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								// Moves the bus from the rebuild position 43.573452, -79.73884 to
								// 43.574603, -79.737558, which is also appended as the newest path
								// point, one second before now.
								eta.BusLatitude = 43.574603;
								eta.BusLongitude = -79.737558;
								// Eleven points, each time taken relative to this call's now, so
								// the whole trail shifts forward with the clock on every call. The
								// oldest point also differs from the rebuild path (43.56215…
								// instead of 43.56128…), so the tail of the trail moves as well.
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,5,0),43.56215753957644,-79.73211126284681),
									new BusPathPoint(now - new TimeSpan(0,4,30),43.56301418629737,-79.73110981154879),
									new BusPathPoint(now - new TimeSpan(0,4,0),43.565393073757946,-79.73443575045712),
									new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,1),43.574603,-79.737558),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// Second student takes a first step to 43.529135, -79.66671. The
								// 30–45 and 45–60 windows write the same point, so this bus holds
								// still for 45 seconds before its next step at 60 s.
								eta.BusLatitude = 43.529135;
								eta.BusLongitude = -79.66671;
							}
						}
					}
					else if (elapsed.TotalSeconds < 45.0)
					{
						// Window [30,45): for elapsed 37 s, the moving bus advances to 43.575643,
						// -79.736366, and its trail loses the five-minute point so it starts four
						// and a half minutes back.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.575643;
								eta.BusLongitude = -79.736366;
                                // The trail stays at eleven points, ending at the new position. No
                                // heading is written, so it keeps whatever the rebuild or a
                                // heading-setting window left; in a run that began with a rebuild,
                                // that is still 30.
                                eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,4,30),43.56301418629737,-79.73110981154879),
									new BusPathPoint(now - new TimeSpan(0,4,0),43.565393073757946,-79.73443575045712),
									new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.575643,-79.736366),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// Same point as the previous window, so the second student's bus
								// does not move between 30 and 45 seconds.
								eta.BusLatitude = 43.529135;
								eta.BusLongitude = -79.66671;
							}
						}
					}
					else if (elapsed.TotalSeconds < 60.0)
					{
						// Window [45,60): the moving bus goes to 43.577354, -79.734495, and the
						// newest trail offset becomes 28 seconds back.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.577354;
								eta.BusLongitude = -79.734495;
								// Still eleven points, but the oldest point, four and a half
								// minutes back, now has coordinates 43.563409… instead of the
								// 43.563014… used in the two previous windows, so the tail moves
								// while its time slot stays.
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,4,30),43.56340920595125,-79.7316821094393),
									new BusPathPoint(now - new TimeSpan(0,4,0),43.565393073757946,-79.73443575045712),
									new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// Still the point first written at 15 s; the second bus moves
								// again only from 60 s.
								eta.BusLatitude = 43.529135;
								eta.BusLongitude = -79.66671;
							}
						}
					}
					else if (elapsed.TotalSeconds < 75.0)
					{
						// Window [60,75): both moving buses step together, the first to 43.578014,
						// -79.73378 and the second to 43.530578, -79.668496.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.578014;
								eta.BusLongitude = -79.73378;
								// The trail grows to twelve points: the oldest now sits four
								// minutes fifteen back, and the new position is appended 27
								// seconds back, matching the bus coordinates above.
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,4,15),43.564256592647276,-79.73289446781556),
									new BusPathPoint(now - new TimeSpan(0,4,0),43.565393073757946,-79.73443575045712),
									new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.530578;
								eta.BusLongitude = -79.668496;
							}
						}
					}
					else if (elapsed.TotalSeconds < 90.0)
					{
						// Window [75,90): the moving bus goes to 43.578305, -79.733458, while the
						// second bus repeats its 60–75 point.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.578305;
								eta.BusLongitude = -79.733458;
								// Thirteen points, ending at the new position 26 seconds back; the
								// oldest is now 43.565127… at four minutes fifteen back.
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,4,15),43.565127289496736,-79.73411755502701),
									new BusPathPoint(now - new TimeSpan(0,4,0),43.565393073757946,-79.73443575045712),
									new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
								};
								// Heading becomes -1, the value the other two students carry from
								// the rebuild. It is the first heading change since the rebuild's
								// 30 and persists into any later window that writes none. The
								// 90–105 window writes 30 again, so if no call lands between 90
								// and 105 s, a call at 110 s still reports -1.
								eta.BusHeading = -1f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.530578;
								eta.BusLongitude = -79.668496;
							}
						}
					}
					else if (elapsed.TotalSeconds < 105.0)
					{
						// Window [90,105): the moving bus goes to 43.578664, -79.733043, and the
						// second bus steps to 43.531447, -79.667845.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.578664;
								eta.BusLongitude = -79.733043;
								// The four-minutes-fifteen point is gone, leaving thirteen points
								// from four minutes back to the new position 26 seconds back.
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,4,0),43.565393073757946,-79.73443575045712),
									new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
								};
								// Restores heading 30, the rebuild value, replacing the -1 of the
								// previous window for any call that lands here.
								eta.BusHeading = 30.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.531447;
								eta.BusLongitude = -79.667845;
							}
						}
					}
					else if (elapsed.TotalSeconds < 120.0)
					{
						// Window [105,120): the moving bus goes to 43.579191, -79.732424. No
						// heading is written, so the value comes from the latest earlier window a
						// call actually reached.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.579191;
								eta.BusLongitude = -79.732424;
								// The trail now starts three and a half minutes back and ends at
								// the new point 25 seconds back, still thirteen points.
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,3,30),43.56604608525515,-79.73589487204272),
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// The second bus holds its 90–105 point.
								eta.BusLatitude = 43.531447;
								eta.BusLongitude = -79.667845;
							}
						}
					}
					else if (elapsed.TotalSeconds < 135.0)
					{
						// Window [120,135): the moving bus reaches 43.580507, -79.73103, and the
						// second bus steps to 43.530985, -79.666633, a lower latitude than its
						// previous point.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.580507;
								eta.BusLongitude = -79.73103;
								// Thirteen points from three minutes back to 24 seconds back,
								// ending at the bus coordinates.
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.530985;
								eta.BusLongitude = -79.666633;
							}
						}
					}
					else if (elapsed.TotalSeconds < 150.0)
					{
						// Window [135,150): the moving bus goes to 43.582036, -79.729316. The
						// trail keeps its three-minute start and grows by one point to fourteen,
						// so here its tail does not advance.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.582036;
								eta.BusLongitude = -79.729316;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,3,0),43.56620156313968,-79.73840541947676),
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// The second bus repeats its 120–135 point.
								eta.BusLatitude = 43.530985;
								eta.BusLongitude = -79.666633;
							}
						}
					}
					else if (elapsed.TotalSeconds < 165.0)
					{
						// Window [150,165): the moving bus goes to 43.581977, -79.728504 with a
						// fourteen-point trail starting two and a half minutes back; the second
						// bus steps to 43.532909, -79.664758.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.581977;
								eta.BusLongitude = -79.728504;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
								};
								// Heading jumps to 135 and remains through the 165–180 window,
								// which writes none.
								eta.BusHeading = 135.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.532909;
								eta.BusLongitude = -79.664758;
							}
						}
					}
					else if (elapsed.TotalSeconds < 180.0)
					{
						// Window [165,180): the moving bus goes to 43.580581, -79.726795; the
						// trail still starts two and a half minutes back and grows to fifteen
						// points.
						foreach (StudentETA eta in results)
						{ 
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.580581;
								eta.BusLongitude = -79.726795;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// The second bus holds its 150–165 point.
								eta.BusLatitude = 43.532909;
								eta.BusLongitude = -79.664758;
							}
						}
					}
					else if (elapsed.TotalSeconds < 195.0)
					{
						// Window [180,195): the moving bus goes to 43.579447, -79.725647 with
						// sixteen trail points; the second bus steps to 43.534324, -79.665829.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.579447;
								eta.BusLongitude = -79.725647;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,2,30),43.566372588349154,-79.73898477657693),
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
								};
								// Heading 150 replaces the 135 written at 150 s.
								eta.BusHeading = 150.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.534324;
								eta.BusLongitude = -79.665829;
							}
						}
					}
					else if (elapsed.TotalSeconds < 210.0)
					{
						// Window [195,210): the moving bus goes to 43.578304, -79.725929, and the
						// trail drops the two-and-a-half-minute point so it starts two minutes
						// back.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.578304;
								eta.BusLongitude = -79.725929;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,2,0),43.56735208701277,-79.74016494844761),
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.578304,-79.725929),
								};
								// Heading 235. Each of the next four windows writes its own
								// heading (225, 205, 155, 145), so through that stretch the
								// heading no longer depends on earlier calls.
								eta.BusHeading = 235.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// The second bus holds its 180–195 point.
								eta.BusLatitude = 43.534324;
								eta.BusLongitude = -79.665829;
							}
						}
					}
					else if (elapsed.TotalSeconds < 225.0)
					{
						// Window [210,225): the moving bus goes to 43.57721, -79.727864 with
						// heading 225; the trail now starts one and a half minutes back, and the
						// second bus steps to 43.535453, -79.667488.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.57721;
								eta.BusLongitude = -79.727864;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,1,30),43.56917111370256,-79.7407228478774),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,19),43.578304,-79.725929),
								};
								eta.BusHeading = 225.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.535453;
								eta.BusLongitude = -79.667488;
							}
						}
					}
					else if (elapsed.TotalSeconds < 240.0)
					{
						// Window [225,240): the moving bus goes to 43.576226, -79.728555 with
						// heading 205. The oldest trail point changes to 43.570203… while staying
						// one and a half minutes back, so the tail moves without dropping a time
						// slot.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.576226;
								eta.BusLongitude = -79.728555;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,1,30),43.57020340359621,-79.74170281687071),
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,19),43.578304,-79.725929),
									new BusPathPoint(now - new TimeSpan(0,0,18),43.576226,-79.728555),
								};
								eta.BusHeading = 205.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// The second bus holds its 210–225 point.
								eta.BusLatitude = 43.535453;
								eta.BusLongitude = -79.667488;
							}
						}
					}
					else if (elapsed.TotalSeconds < 255.0)
					{
						// Window [240,255): the moving bus goes to 43.575378, -79.72849 with
						// heading 155; the trail starts one minute back and ends at the new point
						// 17 seconds back; the second bus steps to 43.536683, -79.666327.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.575378;
								eta.BusLongitude = -79.72849;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57046150103774,-79.74205322344073),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,19),43.578304,-79.725929),
									new BusPathPoint(now - new TimeSpan(0,0,18),43.576226,-79.728555),
									new BusPathPoint(now - new TimeSpan(0,0,17),43.575378,-79.72849),
								};
								eta.BusHeading = 155.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.536683;
								eta.BusLongitude = -79.666327;
							}
						}
					}
					else if (elapsed.TotalSeconds < 270.0)
					{
						// Window [255,270): the moving bus goes to 43.574411, -79.727627 with
						// heading 145. In the trail, only the oldest point's coordinates
						// (43.570795…) change, and one new point is added 16 seconds back.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.574411;
								eta.BusLongitude = -79.727627;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,1,0),43.57079509665991,-79.74168844239082),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,19),43.578304,-79.725929),
									new BusPathPoint(now - new TimeSpan(0,0,18),43.576226,-79.728555),
									new BusPathPoint(now - new TimeSpan(0,0,17),43.575378,-79.72849),
									new BusPathPoint(now - new TimeSpan(0,0,16),43.574411,-79.727627),
								};
								eta.BusHeading = 145.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// The second bus holds its 240–255 point.
								eta.BusLatitude = 43.536683;
								eta.BusLongitude = -79.666327;
							}
                        }
					}
					else if (elapsed.TotalSeconds < 285.0)
					{
						// Window [270,285): the moving bus goes to 43.5738, -79.726784. No heading
						// is written, so after a call in the previous window it keeps 145. The
						// second bus steps to 43.538653, -79.668522.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.5738;
								eta.BusLongitude = -79.726784;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,1,0),43.571541328007136,-79.74085159324615),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,19),43.578304,-79.725929),
									new BusPathPoint(now - new TimeSpan(0,0,18),43.576226,-79.728555),
									new BusPathPoint(now - new TimeSpan(0,0,17),43.575378,-79.72849),
									new BusPathPoint(now - new TimeSpan(0,0,16),43.574411,-79.727627),
									new BusPathPoint(now - new TimeSpan(0,0,15),43.5738,-79.726784),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.538653;
								eta.BusLongitude = -79.668522;
							}
                        }
					} 
					else if (elapsed.TotalSeconds <= 300)
					{
						// Closed window [285,300], which also takes elapsed of exactly 300 s, the
						// last value that does not trigger a rebuild. The moving bus goes to
						// 43.574092, -79.726248 with heading 50, and its trail has nineteen points
						// from one minute back to 14 seconds back.
						foreach (StudentETA eta in results)
						{
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.574092;
								eta.BusLongitude = -79.726248;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,1,0),43.5726451115885,-79.7397143367162),
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,19),43.578304,-79.725929),
									new BusPathPoint(now - new TimeSpan(0,0,18),43.576226,-79.728555),
									new BusPathPoint(now - new TimeSpan(0,0,17),43.575378,-79.72849),
									new BusPathPoint(now - new TimeSpan(0,0,16),43.574411,-79.727627),
									new BusPathPoint(now - new TimeSpan(0,0,15),43.5738,-79.726784),
									new BusPathPoint(now - new TimeSpan(0,0,14),43.574092,-79.726248),
                                };
								eta.BusHeading = 50.0f;
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								// The second bus holds its 270–285 point; the next call that sees
								// more than 300 s rebuilds all three students at their start
								// values.
								eta.BusLatitude = 43.538653;
								eta.BusLongitude = -79.668522;
							}
                        }
					}
					else
					{
						foreach (StudentETA eta in results)
						{ 
							if (eta.StudentName == "Albert Smith")
							{
								eta.BusLatitude = 43.574581;
								eta.BusLongitude = -79.737593;
								eta.BusPath = new List<BusPathPoint>
								{
									new BusPathPoint(now - new TimeSpan(0,0,30),43.573452,-79.73884),
									new BusPathPoint(now - new TimeSpan(0,0,29),43.574603,-79.737558),
									new BusPathPoint(now - new TimeSpan(0,0,28),43.575643,-79.736366),
									new BusPathPoint(now - new TimeSpan(0,0,27),43.578014,-79.73378),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578305,-79.733458),
									new BusPathPoint(now - new TimeSpan(0,0,26),43.578664,-79.733043),
									new BusPathPoint(now - new TimeSpan(0,0,25),43.579191,-79.732424),
									new BusPathPoint(now - new TimeSpan(0,0,24),43.580507,-79.73103),
									new BusPathPoint(now - new TimeSpan(0,0,23),43.582036,-79.729316),
									new BusPathPoint(now - new TimeSpan(0,0,22),43.581977,-79.728504),
									new BusPathPoint(now - new TimeSpan(0,0,21),43.580581,-79.726795),
									new BusPathPoint(now - new TimeSpan(0,0,20),43.579447,-79.725647),
									new BusPathPoint(now - new TimeSpan(0,0,19),43.578304,-79.725929),
									new BusPathPoint(now - new TimeSpan(0,0,18),43.576226,-79.728555),
									new BusPathPoint(now - new TimeSpan(0,0,17),43.575378,-79.72849),
									new BusPathPoint(now - new TimeSpan(0,0,16),43.574411,-79.727627),
									new BusPathPoint(now - new TimeSpan(0,0,15),43.5738,-79.726784),
									new BusPathPoint(now - new TimeSpan(0,0,14),43.574092,-79.726248),
									new BusPathPoint(now - new TimeSpan(0,0,13),43.574581,-79.737593),
								};
							}
							else if (eta.StudentName == "Rebecca Smith")
							{
								eta.BusLatitude = 43.540373;
								eta.BusLongitude = -79.671596;
							}
						}
					} 
				}
			}
		}
		else //Miami
		{
			// Second data set, same rebuild rule: sentinel, or more than five minutes since the
			// shared stamp. Because the stamp is shared with the first set, changing QuickCode
			// does not start a fresh cycle on its own.
			if (App.lastDemoETAReset == new DateTime() || App.lastDemoETAReset + new TimeSpan(0, 5, 0) < now)
			{
                results.Clear();
				// Stamped before building, as in the first set, so elapsed time and the BusPath
				// times below share one origin.
				App.lastDemoETAReset = now;
                // Moving student of this set. Its path has twenty-two points, and the newest is
                // thirty seconds before now rather than one second. The points between 1:13 and
                // 1:00 back lie only one or two seconds apart, so most of the trail is packed into
                // that short stretch. The last point equals the bus coordinates 25.728582,
                // -80.373833, the heading starts at 85, and the GUIDs match those of the first
                // set's first student.
                results.Add(new StudentETA() { StudentGuid = Guid.Parse("AFBC0327-F670-E911-96A4-00155D1D7170"), StopGuid = Guid.Parse("BFBC0327-F670-E911-96A4-00155D1D7170"), StudentName = "Olivia Jones", PlannedArrival = now + new TimeSpan(0, 5, 0), SecondsDifferentFromPlanned = 0.0, ETAUnavailableMessage = "", BusLatitude = 25.728582, BusLongitude = -80.373833, BusHeading = 85.0f, StopLatitude = 25.737227, StopLongitude = -80.365266, SchoolStopDescription = "Oakcrest Elementary School", SchoolStopServicedText = "Not serviced yet",
                    BusPath = new List<BusPathPoint>
                    {
                        new BusPathPoint(now - new TimeSpan(0,5,0),25.71515967565253,-80.3825593923428),
                        new BusPathPoint(now - new TimeSpan(0,4,30),25.717189576312215,-80.3826452230243),
                        new BusPathPoint(now - new TimeSpan(0,4,0),25.71989605664512,-80.38270959603543),
                        new BusPathPoint(now - new TimeSpan(0,3,30),25.722003202267285,-80.38277396904655),
                        new BusPathPoint(now - new TimeSpan(0,3,0),25.722873113884635,-80.38285979972807),
                        new BusPathPoint(now - new TimeSpan(0,2,30),25.72291177647549,-80.381658170187),
                        new BusPathPoint(now - new TimeSpan(0,2,0),25.72298910161953,-80.38062820200892),
                        new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
                        new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
                        new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
                        new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
                        new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
                        new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
                        new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
                        new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
                        new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
                        new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
                        new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
                        new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
                        new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
                        new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
                        new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
                    }});
                // Second student of this set: planned twenty minutes out, heading -1, no BusPath.
                // Later windows change only its latitude and longitude, raising the latitude from
                // 25.674619 in steps that come mostly every 30 seconds.
                results.Add(new StudentETA() { StudentGuid = Guid.Parse("AFBC0325-F670-E911-96A4-00155D1D7170"), StopGuid = Guid.Parse("BFBC0325-F670-E911-96A4-00155D1D7170"), StudentName = "Noah Jones", PlannedArrival = now + new TimeSpan(0, 20, 0), SecondsDifferentFromPlanned = 0.0, ETAUnavailableMessage = "", BusLatitude = 25.674619, BusLongitude = -80.329046, BusHeading = -1, StopLatitude = 25.737227, StopLongitude = -80.365266, SchoolStopDescription = "Sunset Hills Senior High School", SchoolStopServicedText = "Not serviced yet" });
                // Third student: "Bus not reporting", with the bus placed on the stop. No window
                // names this student, so it never changes during a cycle.
                results.Add(new StudentETA() { StudentGuid = Guid.Parse("AFBC0326-F670-E911-96A4-00155D1D7170"), StopGuid = Guid.Parse("BFBC0326-F670-E911-96A4-00155D1D7170"), StudentName = "Lucas Jones", PlannedArrival = now + new TimeSpan(0, 25, 0), SecondsDifferentFromPlanned = 0.0, ETAUnavailableMessage = "Bus not reporting",  BusLatitude = 25.737227, BusLongitude = -80.365266, BusHeading = -1, StopLatitude = 25.737227, StopLongitude = -80.365266, SchoolStopDescription = "Westland Middle School", SchoolStopServicedText = "Not serviced yet" });
            }
			else // keep reporting results for another 5 minutes
			{
				// Same continuation as the first set: the objects in App.studentETAs are reused
				// and changed in place, and an empty collection gives an empty result until the
				// next rebuild.
				results.AddRange(App.studentETAs.Cast<StudentETA>());
				TimeSpan elapsed = now - App.lastDemoETAReset;
				// The first 15 seconds leave the objects as they are.
				if (elapsed.TotalSeconds >= 15.0)
				{
				    // Same 15-second half-open windows as the first set. Unlike the first set,
				    // every window writes BusHeading for the moving student, so its heading never
				    // carries over from an earlier call.
				    if (elapsed.TotalSeconds < 30.0)
				    {
					    foreach (StudentETA eta in results)
					    {
						    // Matched by exact StudentName; the names of the first set never match
						    // here.
						    if (eta.StudentName == "Olivia Jones")
						    {
								// First step to 25.728614, -80.372861, which is also the newest
								// path point, 29 seconds back.
								eta.BusLatitude = 25.728614;
								eta.BusLongitude = -80.372861;
								eta.BusHeading = 85;
								// The five-minute point is dropped and the new one appended,
								// keeping twenty-two points, with all times rebuilt from this
								// call's now.
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,4,30),25.717189576312215,-80.3826452230243),
								    new BusPathPoint(now - new TimeSpan(0,4,0),25.71989605664512,-80.38270959603543),
								    new BusPathPoint(now - new TimeSpan(0,3,30),25.722003202267285,-80.38277396904655),
								    new BusPathPoint(now - new TimeSpan(0,3,0),25.722873113884635,-80.38285979972807),
								    new BusPathPoint(now - new TimeSpan(0,2,30),25.72291177647549,-80.381658170187),
								    new BusPathPoint(now - new TimeSpan(0,2,0),25.72298910161953,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        // Writes the same coordinates the rebuild gave, so the second
							        // bus first moves at 30 s.
							        eta.BusLatitude = 25.674619;
								eta.BusLongitude = -80.329046;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 45.0)
				    {
					    // Window [30,45): the moving bus goes to 25.728912, -80.372725 with
					    // heading 0, and the second bus makes its first step to 25.674550,
					    // -80.331110.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.728912;
								eta.BusLongitude = -80.372725;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,4,0),25.71989605664512,-80.38270959603543),
								    new BusPathPoint(now - new TimeSpan(0,3,30),25.722003202267285,-80.38277396904655),
								    new BusPathPoint(now - new TimeSpan(0,3,0),25.722873113884635,-80.38285979972807),
								    new BusPathPoint(now - new TimeSpan(0,2,30),25.72291177647549,-80.381658170187),
								    new BusPathPoint(now - new TimeSpan(0,2,0),25.72298910161953,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.674550;
								eta.BusLongitude = -80.331110;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 60.0)
				    {
					    // Window [45,60): the moving bus stays at the previous window's point with
					    // heading 0. Only the trail changes: it loses its four-minute point,
					    // starts three and a half minutes back, and drops to twenty-one points.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.728912;
								eta.BusLongitude = -80.372725;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,3,30),25.722003202267285,-80.38277396904655),
								    new BusPathPoint(now - new TimeSpan(0,3,0),25.722873113884635,-80.38285979972807),
								    new BusPathPoint(now - new TimeSpan(0,2,30),25.72291177647549,-80.381658170187),
								    new BusPathPoint(now - new TimeSpan(0,2,0),25.72298910161953,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        // The second bus holds its 30–45 point.
							        eta.BusLatitude = 25.674550;
								eta.BusLongitude = -80.331110;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 75.0)
				    {
					    // Window [60,75): the bus moves to 25.729299, -80.372524 and the heading
					    // returns to 85. From here each window drops the oldest trail point and
					    // appends the new position, so the trail stays at twenty-one points. The
					    // second bus steps to 25.676629, -80.331140.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.729299;
								eta.BusLongitude = -80.372524;
								eta.BusHeading = 85;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,3,0),25.722873113884635,-80.38285979972807),
								    new BusPathPoint(now - new TimeSpan(0,2,30),25.72291177647549,-80.381658170187),
								    new BusPathPoint(now - new TimeSpan(0,2,0),25.72298910161953,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.676629;
								eta.BusLongitude = -80.331140;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 90.0)
				    {
					    // Window [75,90): the bus goes to 25.729263, -80.371545 with heading 85,
					    // and the trail starts two and a half minutes back.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.729263;
								eta.BusLongitude = -80.371545;
								eta.BusHeading = 85;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,2,30),25.72291177647549,-80.381658170187),
								    new BusPathPoint(now - new TimeSpan(0,2,0),25.72298910161953,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        // The second bus holds its 60–75 point.
							        eta.BusLatitude = 25.676629;
								eta.BusLongitude = -80.331140;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 105.0)
				    {
					    // Window [90,105): the bus goes to 25.729331, -80.370150; the second bus
					    // steps to 25.677231, -80.332642.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.729331;
								eta.BusLongitude = -80.370150;
								eta.BusHeading = 85;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,2,0),25.72298910161953,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.677231;
								eta.BusLongitude = -80.332642;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 120.0)
				    {
					    // Window [105,120): the latitude repeats 25.729331 and only the longitude
					    // changes, to -80.368960; the trail starts one and a half minutes back.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.729331;
								eta.BusLongitude = -80.368960;
								eta.BusHeading = 85;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,30),25.723646363313915,-80.3805638289978),
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.677231;
								eta.BusLongitude = -80.332642;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 135.0)
				    {
					    // Window [120,135): the bus goes to 25.729659, -80.368442 with heading 0.
					    // The trail's tail has reached the 1:13 point, so from here each window
					    // trims one of the closely spaced points. The second bus steps to
					    // 25.677176, -80.335146.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.729659;
								eta.BusLongitude = -80.368442;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,13),25.72368502565341,-80.38198003524263),
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.677176;
								eta.BusLongitude = -80.335146;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 150.0)
				    {
					    // Window [135,150): the bus goes to 25.729934, -80.367845 with heading 85;
					    // the second bus holds its 120–135 point.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.729934;
								eta.BusLongitude = -80.367845;
								eta.BusHeading = 85;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,11),25.725270170750523,-80.38210878126489),
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.677176;
								eta.BusLongitude = -80.335146;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 165.0)
				    {
					    // Window [150,165): the bus goes to 25.730469, -80.367671 with heading 0.
					    // From here to 285 s, the longitude stays near -80.3677 while the latitude
					    // rises. The second bus steps to 25.678680, -80.335297.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.730469;
								eta.BusLongitude = -80.367671;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,10),25.726352696723534,-80.38208732359452),
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.678680;
								eta.BusLongitude = -80.335297;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 180.0)
				    {
					    // Window [165,180): the bus goes to 25.731492, -80.367686 with heading 0;
					    // the second bus holds its 150–165 point.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.731492;
								eta.BusLongitude = -80.367686;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,9),25.726391358183157,-80.3807354903608),
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.678680;
								eta.BusLongitude = -80.335297;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 195.0)
				    {
					    // Window [180,195): heading -1 in this window and the next; the bus goes
					    // to 25.731937, -80.367708, and the second bus steps to 25.684589,
					    // -80.335453.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.731937;
								eta.BusLongitude = -80.367708;
								eta.BusHeading = -1;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,8),25.7270292704523,-80.38062820200892),
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.684589;
								eta.BusLongitude = -80.335453;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 210.0)
				    {
					    // Window [195,210): the bus goes to 25.732041, -80.367717 with heading
					    // still -1; the second bus holds its 180–195 point.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.732041;
								eta.BusLongitude = -80.367717;
								eta.BusHeading = -1;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,7),25.727087262409004,-80.37839660433336),
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.684589;
								eta.BusLongitude = -80.335453;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 225.0)
				    {
					    // Window [210,225): the heading returns to 0 and stays 0 through 285 s;
					    // the bus goes to 25.732475, -80.367728, and the second bus steps to
					    // 25.687862, -80.333520.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.732475;
								eta.BusLongitude = -80.367728;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,6),25.727125923629806,-80.37693748274776),
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,17),25.732475,-80.367728),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.687862;
								eta.BusLongitude = -80.333520;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 240.0)
				    {
					    // Window [225,240): the bus goes to 25.733011, -80.367717; the second bus
					    // holds its 210–225 point.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.733011;
								eta.BusLongitude = -80.367717;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,5),25.727203246033678,-80.3757143955363),
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,17),25.732475,-80.367728),
								    new BusPathPoint(now - new TimeSpan(0,0,16),25.733011,-80.367717),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.687862;
								eta.BusLongitude = -80.333520;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 255.0)
				    {
					    // Window [240,255): the bus goes to 25.734369, -80.367683; the second bus
					    // steps to 25.692394, -80.333591.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.734369;
								eta.BusLongitude = -80.367683;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,4),25.72719615525825,-80.37547736572635),
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,17),25.732475,-80.367728),
								    new BusPathPoint(now - new TimeSpan(0,0,16),25.733011,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,15),25.734369,-80.367683),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.692394;
								eta.BusLongitude = -80.333591;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 270.0)
				    {
					    // Window [255,270): the bus goes to 25.735587, -80.367755; the second bus
					    // holds its 240–255 point.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.735587;
								eta.BusLongitude = -80.367755;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,3),25.728718429936208,-80.37552028106711),
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,17),25.732475,-80.367728),
								    new BusPathPoint(now - new TimeSpan(0,0,16),25.733011,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,15),25.734369,-80.367683),
								    new BusPathPoint(now - new TimeSpan(0,0,14),25.735587,-80.367755),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.692394;
								eta.BusLongitude = -80.333591;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds < 285.0)
				    {
					    // Window [270,285): the bus goes to 25.737248, -80.367738, and the second
					    // bus steps to 25.694119, -80.333668. Unlike the earlier 30-second
					    // pattern, the next window moves the second bus again.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.737248;
								eta.BusLongitude = -80.367738;
								eta.BusHeading = 0;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,2),25.729747766530696,-80.37557928966065),
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,17),25.732475,-80.367728),
								    new BusPathPoint(now - new TimeSpan(0,0,16),25.733011,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,15),25.734369,-80.367683),
								    new BusPathPoint(now - new TimeSpan(0,0,14),25.735587,-80.367755),
								    new BusPathPoint(now - new TimeSpan(0,0,13),25.737248,-80.367738),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.694119;
								eta.BusLongitude = -80.333668;
							    }
					    }
				    }
				    else if (elapsed.TotalSeconds <= 300)
				    {
					    // Closed window [285,300], which also takes elapsed of exactly 300 s. The
					    // bus reaches 25.737795, -80.365970 with heading 85, the trail starts 1:01
					    // back, and the second bus goes to 25.700965, -80.334000. The next call
					    // after 300 s rebuilds all three students at their start values.
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.737795;
								eta.BusLongitude = -80.365970;
								eta.BusHeading = 85;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,1),25.72981542214498,-80.37484972886784),
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,17),25.732475,-80.367728),
								    new BusPathPoint(now - new TimeSpan(0,0,16),25.733011,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,15),25.734369,-80.367683),
								    new BusPathPoint(now - new TimeSpan(0,0,14),25.735587,-80.367755),
								    new BusPathPoint(now - new TimeSpan(0,0,13),25.737248,-80.367738),
								    new BusPathPoint(now - new TimeSpan(0,0,12),25.737795,-80.365970),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.700965;
								eta.BusLongitude = -80.334000;
							    }
					    }
				    }
				    else
				    {
					    foreach (StudentETA eta in results)
					    {
						    if (eta.StudentName == "Olivia Jones")
						    {
								eta.BusLatitude = 25.737795;
								eta.BusLongitude = -80.365970;
								eta.BusHeading = 85;
								eta.BusPath = new List<BusPathPoint>
								{
								    new BusPathPoint(now - new TimeSpan(0,1,0),25.728612112972705,-80.37476926260393),
								    new BusPathPoint(now - new TimeSpan(0,0,30),25.728582,-80.373833),
								    new BusPathPoint(now - new TimeSpan(0,0,29),25.728614,-80.372861),
								    new BusPathPoint(now - new TimeSpan(0,0,28),25.728912,-80.372725),
								    new BusPathPoint(now - new TimeSpan(0,0,27),25.729299,-80.372524),
								    new BusPathPoint(now - new TimeSpan(0,0,26),25.729263,-80.371545),
								    new BusPathPoint(now - new TimeSpan(0,0,25),25.729331,-80.370150),
								    new BusPathPoint(now - new TimeSpan(0,0,24),25.729331,-80.368960),
								    new BusPathPoint(now - new TimeSpan(0,0,23),25.729659,-80.368442),
								    new BusPathPoint(now - new TimeSpan(0,0,22),25.729934,-80.367845),
								    new BusPathPoint(now - new TimeSpan(0,0,21),25.730469,-80.367671),
								    new BusPathPoint(now - new TimeSpan(0,0,20),25.731492,-80.367686),
								    new BusPathPoint(now - new TimeSpan(0,0,19),25.731937,-80.367708),
								    new BusPathPoint(now - new TimeSpan(0,0,18),25.732041,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,17),25.732475,-80.367728),
								    new BusPathPoint(now - new TimeSpan(0,0,16),25.733011,-80.367717),
								    new BusPathPoint(now - new TimeSpan(0,0,15),25.734369,-80.367683),
								    new BusPathPoint(now - new TimeSpan(0,0,14),25.735587,-80.367755),
								    new BusPathPoint(now - new TimeSpan(0,0,13),25.737248,-80.367738),
								    new BusPathPoint(now - new TimeSpan(0,0,12),25.737795,-80.365970),
							    };
							    }
						        else if (eta.StudentName == "Noah Jones")
						        {
							        eta.BusLatitude = 25.700965;
								eta.BusLongitude = -80.334000;
							    }
					    }
				    }
				}
			}
        }

        // Empties the shared collection on every call, after a continuation branch has already
        // copied its objects into results. The continuation branches find students on the next
        // call only if App.studentETAs is filled again in between.
        App.studentETAs.Clear();
        results.AddRange(App.studentETAs.Cast<StudentETA>());
        // Sorts ascending by ExpectedArrival using its CompareTo. List.Sort is not stable, so
        // students with equal ExpectedArrival can come back in either order.
        results.Sort((StudentETA lhs, StudentETA rhs) =>
        {
            return lhs.ExpectedArrival.CompareTo(rhs.ExpectedArrival);
        });

        // The returned list is a new object on each call, separate from App.studentETAs, although
        // after a continuation call its elements are the instances that collection held.
        return results;
	}
}
