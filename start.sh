#!/bin/sh
# Builds the program and the feedback server stand-in, starts the stand-in with the sample data
# on port 8090, then the program with the sample project; the stand-in stops with the program.
set -e
cd "$(dirname "$0")"
dotnet build src/App.FeedbackExplorer/FeedbackExplorer.csproj
dotnet build stubs/FeedbackServer/FeedbackServer.csproj
mono stubs/FeedbackServer/bin/Debug/net48/FeedbackServer.exe 8090 stubs/FeedbackServer/SampleData.xml &
SERVER=$!
trap 'kill $SERVER' EXIT
sleep 1
cd src/App.FeedbackExplorer/bin/Debug/net48
mono FeedbackExplorer.exe samples/Sample.fbconf
