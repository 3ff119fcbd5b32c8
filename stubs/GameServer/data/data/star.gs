{"star": {"Content": [
{"Id": "20001", "Info": [{"Level": 10, "Gold": 1000, "RequireMaterials": [{"Id": "70001", "Level": 0, "Require": 2}]}, {"Level": 20, "Gold": 3000, "RequireMaterials": [{"Id": "70001", "Level": 0, "Require": 5}]}]}
]}}
