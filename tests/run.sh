#!/usr/bin/env bash
# The tests, each class in a process of its own: the game booted in a test process is one player on one server, and a
# class leaves the player, the screens and the main menu's queued animations as its own tests need them.
set -uo pipefail
cd "$(dirname "$0")/HiddenGame.Tests"
dotnet build -nologo -v q -clp:NoSummary || exit 1
failed=()
for class in $(grep -l '\[Fact\|\[Theory' *.cs | sed 's/\.cs$//' | sort); do
	echo "== $class"
	dotnet test --no-build -nologo --filter "FullyQualifiedName~HiddenGame.Tests.$class." "$@" || failed+=("$class")
done
if [ ${#failed[@]} -gt 0 ]; then
	echo "failed: ${failed[*]}"
	exit 1
fi
