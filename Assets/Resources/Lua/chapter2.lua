-- Chapter 2 (season 1, chapter 1; Backend id "chapter11", texts "s01c01_..."): The Queen of Hearts.
-- Scenes: garden, solitaire, office. The last chapter: after it the game is complete.

function CreateChapter(factory)
	local chapter = factory:CreateChapterData()
	chapter.season = 1
	chapter.num = 1
	chapter.localizedTitleKey = "s01c01_chapter_title"
	chapter.characters = StoryCharacters(factory)
	chapter.locations = {
		NewLocation(factory, "garden", "puzzle"),
		NewLocation(factory, "office", "dreamland"),
	}
	return chapter
end

function CreateInvestigation(factory)
	local investigation = factory:CreateInvestigationData()
	investigation.missions = {
		NewMission(factory, "s01c01_mission_1", 1, { "basket_2" }),
		NewMission(factory, "s01c01_mission_2", 1, { "solitaire:green" }),
		NewMission(factory, "s01c01_mission_3", 2, { "booklet_3" }),
		NewMission(factory, "s01c01_mission_4", 1, { "shelf_2" }),
	}
	return investigation
end

function PrepareLocation()
	SetupLocation(function()
		SetTo("sherlock", "wp_path")
		SetTo("princess", "wp_oak")
	end)
	ChangeLocation("garden")
end

function StartInvestigation()
	ShowChapterTitle("s01c01_chapter_title", "s01c01_chapter_header")
	ChapterText("s01c01_text_1")
	ShowLocationCaption("s01c01_loc_garden", "s01c01_time_1")
	SetActive("footprints", true)
	MoveCamera("footprints", 2.0)
	ShowNewTask()
end

-- Mission 1 (follow the footprints) done; mission 2 is the solitaire game.
function ApplyMission1Action0()
	Walk("sherlock", "wp_table")
	SetActive("footprints", false)
	CameraTo("cardtable")
	StartDialog()
	Say("princess", "default", "s01c01_d1_1", "sherlock")
	Say("sherlock", "default", "s01c01_d1_2", "princess")
	EndDialog()
	PlayLevel()
end

-- Mission 2 (solitaire) won; mission 3 is the princess's order, twice, and she joins the collection.
function ApplyMission2Action0()
	StartDialog()
	Say("sherlock", "happy", "s01c01_d2_1", "princess")
	Say("princess", "happy", "s01c01_d2_2", "sherlock")
	EndDialog()
	SetInt("princess_unlock", 1)
end

-- Mission 3, first order served: the mission stays for its second action.
function ApplyMission3Action0()
	StartDialog()
	Say("princess", "default", "s01c01_d3_1")
	EndDialog()
end

-- Mission 3, second order served; mission 4 is naming the thief, back at the office.
function ApplyMission3Action1()
	SetupLocation(function()
		SetTo("sherlock", "wp_desk")
		SetTo("drwatson", "wp_window")
	end)
	ChangeLocation("office")
	ShowLocationCaption("s01c01_loc_office", "s01c01_time_2")
	StartDialog()
	Say("drwatson", "surprised", "s01c01_d3_2", "sherlock")
	EndDialog()
end

-- Mission 4, the last mission of the last chapter: the case and the game are complete.
function ApplyMission4Action0()
	Walk("sherlock", "wp_window")
	StartDialog()
	Say("sherlock", "happy", "s01c01_d4_1", "drwatson", nil, "surprised")
	Say("drwatson", "happy", "s01c01_d4_2", "sherlock", nil, "happy")
	EndDialog()
	InvestigationCompleted()
end
