// Stand-in for the utility company's portal API, used by the app and the tests: entry point.
// dotnet run --project stubs/Portal [-- --urls http://127.0.0.1:5080]
selmeRex.Stubs.Portal.PortalApp.Create(args).Run();
