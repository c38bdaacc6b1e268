#!/bin/sh
# Builds the program and its tests, then runs the tests under Mono and Xvfb with a temporary HOME,
# where Mono keeps the registry that holds the settings.
set -e
cd "$(dirname "$0")"
dotnet build FeedbackExplorer.Tests.csproj
RUNNER=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe
HOME=$(mktemp -d) timeout 900 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$RUNNER" bin/Debug/net48/FeedbackExplorer.Tests.dll -parallel none "$@"
