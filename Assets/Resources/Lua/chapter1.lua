-- Chapter 1 (season 1, chapter 0; Backend id "chapter10", texts "s01c00_..."): The Royal Letter.
-- Scenes: office, ho_study (hidden object), palace.

function CreateChapter(factory)
	local chapter = factory:CreateChapterData()
	chapter.season = 1
	chapter.num = 0
	chapter.localizedTitleKey = "s01c00_chapter_title"
	chapter.characters = StoryCharacters(factory)
	chapter.locations = {
		NewLocation(factory, "office", "dreamland"),
		NewLocation(factory, "palace", "puzzle"),
	}
	return chapter
end

function CreateInvestigation(factory)
	local investigation = factory:CreateInvestigationData()
	investigation.missions = {
		NewMission(factory, "s01c00_mission_1", 1, { "shelf_2" }),
		NewMission(factory, "s01c00_mission_2", 1, { "ho:ho_study" }),
		NewMission(factory, "s01c00_mission_3", 1, { "shelf_3", "basket_3" }),
		NewMission(factory, "s01c00_mission_4", 1, { "booklet_2" }),
	}
	return investigation
end

function PrepareLocation()
	SetupLocation(function()
		SetTo("sherlock", "wp_desk")
		SetTo("drwatson", "wp_door")
	end)
	ChangeLocation("office")
end

-- Dr. Watson is in the collection from the start (chests and cards need an unlocked character).
function StartInvestigation()
	SetInt("drwatson_unlock", 1)
	ShowChapterTitle("s01c00_chapter_title", "s01c00_chapter_header")
	Video("intro")
	ChapterText("s01c00_text_1")
	ShowLocationCaption("s01c00_loc_office", "s01c00_time_1")
	MoveCamera("desk", 2.0)
	StartDialog()
	Say("drwatson", "happy", "s01c00_d1_1", "sherlock")
	Say("sherlock", "default", "s01c00_d1_2", "drwatson")
	EndDialog()
	Walk("sherlock", "wp_window")
	SetActive("letter", true)
	ShowNewTask()
end

-- Mission 1 (read the letter) done; mission 2 is the hidden-object search.
function ApplyMission1Action0()
	StartDialog()
	Say("sherlock", "surprised", "s01c00_d2_1", "drwatson")
	Say("drwatson", "default", "s01c00_d2_2", "sherlock")
	EndDialog()
	SetActive("letter", false)
	MoveTo("drwatson", "wp_bookcase")
	PlayLevel()
end

-- Mission 2 (hidden object) won; mission 3 is Dr. Watson's order.
function ApplyMission2Action0()
	CameraTo("drwatson")
	StartDialog()
	Say("sherlock", "default", "s01c00_d3_1", "drwatson")
	Say("drwatson", "happy", "s01c00_d3_2", "sherlock")
	EndDialog()
end

-- Mission 3 (the order) done; mission 4 is the visit to the palace.
function ApplyMission3Action0()
	Parallel(function()
		Walk("sherlock", "wp_door")
		Walk("drwatson", "wp_door")
	end)
end

-- Mission 4, the last one: the palace; the chapter ends and chapter 2 follows.
function ApplyMission4Action0()
	SetupLocation(function()
		SetTo("sherlock", "wp_gate")
		SetTo("drwatson", "wp_gate")
		SetTo("princess", "wp_throne")
	end)
	ChangeLocation("palace")
	ShowLocationCaption("s01c00_loc_palace", "s01c00_time_2")
	Parallel(function()
		Walk("sherlock", "wp_hall")
		Walk("drwatson", "wp_hall")
	end)
	CameraTo("princess")
	StartDialog()
	Say("princess", "sad", "s01c00_d4_1", "sherlock")
	Say("sherlock", "surprised", "s01c00_d4_2", "drwatson")
	EndDialog()
	MoveCamera("throne", 1.0)
	ChangeColor("flash")
	SetActive("brooch", true)
	StartDialog()
	Say("princess", "happy", "s01c00_d5_1", "sherlock")
	Say("sherlock", "default", "s01c00_d5_2", "princess", nil, "happy")
	EndDialog()
	InvestigationCompleted()
end
