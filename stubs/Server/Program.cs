// Stands in for the app's backend: `dotnet run --project stubs/Server -- --Port 5080 --DataFolder server-data`.
MelriZo.Server.StubServer.Build(args).Run();
