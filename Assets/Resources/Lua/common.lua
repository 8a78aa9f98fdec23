-- Common Lua code: ScriptParser runs it once, before any chapter script (ScriptParser.commonCode).
-- Helpers that build the chapter data through the DataFactory the game passes in.
-- The globals ScriptParser registers (Say, Walk, MoveCamera, ...) take their trailing arguments from
-- the defaults of ScriptParser's methods when a call leaves them out.

-- A character who can talk in dialogs: uid is the Talk portrait name, nameKey the localized name.
function NewCharacter(factory, uid, nameKey)
	local character = factory:CreateCharacterData()
	character.uid = uid
	character.localizedNameKey = nameKey
	return character
end

-- The people of the story; Say only continues for a uid listed in the chapter's characters.
function StoryCharacters(factory)
	return {
		NewCharacter(factory, "sherlock", "char_sherlock"),
		NewCharacter(factory, "drwatson", "char_drwatson"),
		NewCharacter(factory, "princess", "char_princess"),
	}
end

-- A location scene: uid is part of the scene name, music the name of the board's music source.
function NewLocation(factory, uid, music)
	local location = factory:CreateLocationData()
	location.uid = uid
	location.music = music
	return location
end

-- A mission: titleKey is the task text; actionCost is nil (apply a star), tile names (a collectable
-- customer's order), { "ho:SCENE" } or { "solitaire:BACK" } (the game PlayLevel starts).
function NewMission(factory, titleKey, actionCount, actionCost)
	local mission = factory:CreateMissionData()
	mission.localizedTitleKey = titleKey
	mission.actionCount = actionCount
	if actionCost ~= nil then
		mission.actionCost = actionCost
	end
	return mission
end

function CreateInteractiveEnvironment(factory)
	return factory:CreateInteractiveEnvironmentData()
end

-- Runs instead of StartInvestigation when a started chapter is loaded again.
function InvestigationStarted()
	Print("investigation resumed")
end
